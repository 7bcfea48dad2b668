// Stand-in for UnityEngine.ParticleSystem: no particles, only the play state, alive while playing and (looping or within duration of Play, in scaled time).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool playing;
        float playTime;

        public Color startColor { get; set; } = Color.white;
        public float duration { get; set; } = 1f;
        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;

        public bool isPlaying => playing && (loop || Time.time - playTime < duration);

        void Awake()
        {
            if (playOnAwake) Play();
        }

        public void Play()
        {
            playing = true;
            playTime = Time.time;
        }

        public void Stop() { playing = false; }

        public void Clear() { }

        public bool IsAlive(bool withChildren) => isPlaying;
    }
}
