// Stands in for UnityEngine.Time: simulated frame time, advanced by Engine.Step.
namespace UnityEngine
{
    public static class Time
    {
        internal static double timeDouble, unscaledTimeDouble;
        static float timeScaleField = 1;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get { return (float)timeDouble; } }
        public static float unscaledTime { get { return (float)unscaledTimeDouble; } }
        public static int frameCount { get { return Engine.frameCount; } }

        public static float timeScale
        {
            get { return timeScaleField; }
            set { timeScaleField = value; }
        }

        // The length of a frame: 1 / Application.targetFrameRate, or 1/30 s when it is unset.
        static float Step { get { return Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 30; } }

        internal static void Reset()
        {
            timeDouble = unscaledTimeDouble = 0;
            timeScaleField = 1;
            unscaledDeltaTime = Step;
            deltaTime = unscaledDeltaTime;
        }

        internal static void Advance()
        {
            unscaledDeltaTime = Step;
            deltaTime = unscaledDeltaTime * timeScaleField;
            timeDouble += deltaTime;
            unscaledTimeDouble += unscaledDeltaTime;
        }

        static Time() { Reset(); }
    }
}
