// Stands in for UnityEngine.Input, Touch and TouchPhase: input set by the host (Engine's driver) between frames.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        static readonly bool[] buttonHeld = new bool[3], buttonDown = new bool[3], buttonUp = new bool[3];
        static float scroll;
        static Touch[] touchList = new Touch[0];

        // Until moved, the mouse rests at the screen's centre, away from the edges.
        public static Vector3 mousePosition { get; private set; } = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        /// <summary>
        /// x is always 0 in this stub, whereas Unity reports horizontal scrolling in x.
        /// </summary>
        public static Vector2 mouseScrollDelta { get { return new Vector2(0, scroll); } }
        public static int touchCount { get { return touchList.Length; } }
        public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }

        public static bool GetKey(KeyCode key) { return held.Contains(key) || down.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetMouseButton(int button) { return buttonHeld[button] || buttonDown[button]; }
        public static bool GetMouseButtonDown(int button) { return buttonDown[button]; }
        public static bool GetMouseButtonUp(int button) { return buttonUp[button]; }
        public static Touch GetTouch(int index) { return touchList[index]; }

        // Host setters: a change shows in the next frame; a press, a button edge and a scroll last that frame only.
        public static void SetKey(KeyCode key, bool isHeld)
        {
            if (isHeld && held.Add(key)) down.Add(key);
            else if (!isHeld) held.Remove(key);
        }

        public static void PressKey(KeyCode key) { down.Add(key); }

        public static void SetMousePosition(Vector3 screenPixels) { mousePosition = screenPixels; }

        public static void SetMouseButton(int button, bool isHeld)
        {
            if (buttonHeld[button] == isHeld) return;
            buttonHeld[button] = isHeld;
            if (isHeld) buttonDown[button] = true;
            else buttonUp[button] = true;
        }

        public static void SetScroll(float delta) { scroll = delta; }

        public static void SetTouches(params Touch[] touches) { touchList = touches; }

        internal static void EndFrame()
        {
            down.Clear();
            for (int i = 0; i < 3; i++) buttonDown[i] = buttonUp[i] = false;
            scroll = 0;
        }

        internal static void Reset()
        {
            EndFrame();
            held.Clear();
            for (int i = 0; i < 3; i++) buttonHeld[i] = false;
            mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            touchList = new Touch[0];
        }
    }
}
