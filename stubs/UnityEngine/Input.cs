// Stand-in for UnityEngine's Input: mouse, keys and touches that the host sets for the coming frame; Down/Up last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { Escape = 27, Space = 32, Mouse0 = 323 }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static bool s_MouseHeld, s_MouseDown, s_MouseUp;
        static readonly HashSet<KeyCode> s_KeysHeld = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        static Touch[] s_Touches = new Touch[0];

        static Input() { Hook(); }

        // Engine.Reset drops the frame-end subscribers, so every host setter makes sure there is exactly one.
        static void Hook()
        {
            Engine.OnFrameEnd -= EndFrame;
            Engine.OnFrameEnd += EndFrame;
        }

        static void EndFrame()
        {
            s_MouseDown = false;
            s_MouseUp = false;
            s_KeysDown.Clear();
        }

        /// <summary>Stand-in only: where the mouse is and whether button 0 is held from now on.</summary>
        public static void SetMouse(Vector3 position, bool buttonHeld)
        {
            Hook();
            mousePosition = position;
            if (buttonHeld && !s_MouseHeld) s_MouseDown = true;
            if (!buttonHeld && s_MouseHeld) s_MouseUp = true;
            s_MouseHeld = buttonHeld;
        }

        /// <summary>Stand-in only: whether the key is held from now on.</summary>
        public static void SetKey(KeyCode key, bool held)
        {
            Hook();
            if (held && s_KeysHeld.Add(key)) s_KeysDown.Add(key);
            if (!held) s_KeysHeld.Remove(key);
        }

        /// <summary>Stand-in only: the fingers on the screen from now on (none by default; the mouse is not a touch).</summary>
        public static void SetTouches(params Touch[] touches)
        {
            Hook();
            s_Touches = touches ?? new Touch[0];
        }

        public static Vector3 mousePosition { get; private set; }
        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetMouseButton(int button) { return button == 0 && s_MouseHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_MouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_MouseUp; }

        public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }

        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }
    }
}
