// Stand-in for UnityEngine.Input: no input unless the host sets the mouse (EngineHost.SetMouse, or where HostInput.Click clicks); no touches.
using System;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public class Input
    {
        static Vector3 s_MousePosition;
        static bool[] s_Held = new bool[3];       // what the host says now
        static bool[] s_Down = new bool[3];       // pressed this frame
        static bool[] s_Up = new bool[3];         // released this frame
        static bool[] s_Previous = new bool[3];   // held last frame

        public static Vector3 mousePosition => s_MousePosition;
        public static bool multiTouchEnabled { get; set; } = true;
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];

        public static Touch GetTouch(int index)
        {
            throw new ArgumentException("Index out of bounds.");
        }

        public static bool GetMouseButton(int button) => Valid(button) && s_Held[button];
        public static bool GetMouseButtonDown(int button) => Valid(button) && s_Down[button];
        public static bool GetMouseButtonUp(int button) => Valid(button) && s_Up[button];

        static bool Valid(int button)
        {
            if (button < 0 || button > 2) throw new ArgumentException("Invalid mouse button index.");
            return true;
        }

        internal static void SetMouse(Vector3 position, int button, bool held)
        {
            s_MousePosition = position;
            if (button >= 0 && button < 3) s_Held[button] = held;
        }

        // Start of a frame: Down/Up hold for the frame in which the button changed.
        internal static void NextFrame()
        {
            for (int i = 0; i < 3; i++)
            {
                s_Down[i] = s_Held[i] && !s_Previous[i];
                s_Up[i] = !s_Held[i] && s_Previous[i];
                s_Previous[i] = s_Held[i];
            }
        }

        internal static void Reset()
        {
            s_MousePosition = Vector3.zero;
            s_Held = new bool[3];
            s_Down = new bool[3];
            s_Up = new bool[3];
            s_Previous = new bool[3];
        }
    }
}
