// Stand-in for Unity's Input: mouse, touches and keys as the host set them; "down/up" only in the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Touch
    {
        public Vector2 position;
    }

    public static class Input
    {
        internal static Vector3 mouse;
        internal static bool button0;
        internal static bool downPending;
        internal static bool upPending;
        static bool downNow;
        static bool upNow;
        internal static Touch[] touches = new Touch[0];
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> keysPending = new HashSet<KeyCode>();
        static HashSet<KeyCode> keysNow = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get { return mouse; } }
        public static int touchCount { get { return touches.Length; } }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        /// <summary>
        /// Only button 0 is tracked here, so any other button reads false; Unity also reports
        /// buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && button0; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && downNow; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && upNow; }
        public static bool GetKeyDown(KeyCode key) { return keysNow.Contains(key); }

        internal static void BeginFrame()
        {
            downNow = downPending;
            upNow = upPending;
            downPending = false;
            upPending = false;
            keysNow = keysPending;
            keysPending = new HashSet<KeyCode>();
        }

        internal static void Reset()
        {
            mouse = Vector3.zero;
            button0 = false;
            downPending = upPending = downNow = upNow = false;
            touches = new Touch[0];
            held.Clear();
            keysPending.Clear();
            keysNow.Clear();
        }
    }
}
