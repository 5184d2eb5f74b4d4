// Stand-in for the Unity engine's Input: touches, mouse and keys fed by the host or a test through plain setters.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly List<Touch> s_Touches = new List<Touch>();
        private static readonly bool[] s_Mouse = new bool[3];
        private static readonly bool[] s_MouseDown = new bool[3];
        private static readonly bool[] s_MouseUp = new bool[3];
        private static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_KeysUp = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; } = true;
        public static int touchCount { get { return s_Touches.Count; } }
        public static Touch[] touches { get { return s_Touches.ToArray(); } }
        public static Vector3 mousePosition { get; private set; }
        public static bool anyKeyDown { get { return s_KeysDown.Count > 0 || s_MouseDown[0] || s_MouseDown[1] || s_MouseDown[2]; } }
        public static string inputString { get; private set; } = string.Empty;

        public static Touch GetTouch(int index) { return s_Touches[index]; }
        public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && s_Mouse[button]; }
        public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && s_MouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && s_MouseUp[button]; }
        public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_KeysUp.Contains(key); }

        // Host/test API (not Unity): the touches of the current frame.
        public static void SetTouches(params Touch[] touches)
        {
            s_Touches.Clear();
            if (touches != null) s_Touches.AddRange(touches);
        }

        // Host/test API: mouse position and button state; a change of state raises Down/Up for this frame.
        public static void SetMouse(Vector2 position, bool down, int button = 0)
        {
            mousePosition = position;
            if (s_Mouse[button] != down)
            {
                if (down) s_MouseDown[button] = true; else s_MouseUp[button] = true;
                s_Mouse[button] = down;
            }
        }

        // Host/test API: a key goes down (held until ReleaseKey); text typed this frame goes to inputString.
        public static void PressKey(KeyCode key)
        {
            if (s_Keys.Add(key)) s_KeysDown.Add(key);
        }

        public static void ReleaseKey(KeyCode key)
        {
            if (s_Keys.Remove(key)) s_KeysUp.Add(key);
        }

        public static void TypeText(string text) { inputString += text; }

        // Called by PlayerLoop at the end of each frame: one-frame flags clear, Began/Moved touches become
        // Stationary (delta zero), Ended/Canceled touches go away.
        internal static void EndFrame()
        {
            for (int i = 0; i < 3; i++) s_MouseDown[i] = s_MouseUp[i] = false;
            s_KeysDown.Clear();
            s_KeysUp.Clear();
            inputString = string.Empty;
            for (int i = s_Touches.Count - 1; i >= 0; i--)
            {
                Touch t = s_Touches[i];
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                {
                    s_Touches.RemoveAt(i);
                    continue;
                }
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                s_Touches[i] = t;
            }
        }
    }
}
