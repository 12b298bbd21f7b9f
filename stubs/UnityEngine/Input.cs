// Stand-in for Unity 4's UnityEngine.Input, Touch, TouchPhase, KeyCode and DeviceOrientation (a stand-in, not the
// engine's code). The player's commands set keys and the mouse for a frame through UnityEngine.StandIn.Engine;
// there is no gamepad and no tilt.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum DeviceOrientation { Unknown, LandscapeLeft, LandscapeRight }

    public struct Touch
    {
        public int fingerId { get; }
        public Vector2 position { get; }
        public TouchPhase phase { get; }
    }

    public sealed class Input
    {
        internal static readonly HashSet<KeyCode> s_PendingKeys = new HashSet<KeyCode>();
        internal static Vector2 s_PendingMouse;
        internal static bool s_PendingLeft;
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
        static Vector3 s_Mouse, s_PreviousMouse;
        static bool s_Left, s_PreviousLeft;
        static readonly Touch[] s_Touches = new Touch[0];   // a desktop player: no touch screen

        // Keys pressed for this frame (down and held now, up the next frame), the mouse.
        internal static void NextFrame()
        {
            s_Up.Clear();
            s_Up.UnionWith(s_Down);
            s_Up.ExceptWith(s_PendingKeys);
            s_Down.Clear();
            s_Down.UnionWith(s_PendingKeys);
            s_PendingKeys.Clear();
            s_PreviousMouse = s_Mouse;
            s_Mouse = s_PendingMouse;
            s_PreviousLeft = s_Left;
            s_Left = s_PendingLeft;
        }

        internal static void Reset()
        {
            s_PendingKeys.Clear();
            s_Down.Clear();
            s_Up.Clear();
            s_PendingMouse = Vector2.zero;
            s_Mouse = s_PreviousMouse = Vector3.zero;
            s_PendingLeft = s_Left = s_PreviousLeft = false;
        }

        public static bool GetKey(KeyCode key) { return s_Down.Contains(key); }
        /// <summary>
        /// This is the same test as GetKey, so a key set on two frames running reads as down on
        /// both, while Unity's GetKeyDown is true only on the frame the key goes down.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }

        // Unity's key names: "return", "enter" (the keypad's), "a", "left shift"...
        public static bool GetKeyDown(string name)
        {
            KeyCode key;
            // An unknown name gives false here, while Unity throws an ArgumentException.
            return name == "enter" ? GetKeyDown(KeyCode.KeypadEnter)
                : Enum.TryParse(name.Replace(" ", ""), true, out key) && GetKeyDown(key);
        }

        public static bool anyKeyDown { get { return s_Down.Count > 0 || GetMouseButtonDown(0); } }

        public static Vector3 mousePosition { get { return s_Mouse; } }
        /// <summary>
        /// Only the left button (0) exists here, so buttons 1 and 2, which Unity reports, always
        /// read false.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && s_Left; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_Left && !s_PreviousLeft; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !s_Left && s_PreviousLeft; }

        // "Mouse X" / "Mouse Y": the mouse's move this frame; any other axis rests at 0.
        public static float GetAxis(string axisName)
        {
            // Every other axis, including the default Horizontal and Vertical that Unity drives
            // from keys, reads 0 here, and Unity would throw for an axis it does not know.
            return axisName == "Mouse X" ? (s_Mouse.x - s_PreviousMouse.x) * 0.1f
                : axisName == "Mouse Y" ? (s_Mouse.y - s_PreviousMouse.y) * 0.1f
                : 0f;
        }

        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }
        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }

        public static string[] GetJoystickNames() { return new string[0]; }
        public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.Unknown; } }
    }

    public enum KeyCode
    {
        None, Tab, Return, Escape, Space, Alpha1, Alpha2, Alpha3, Alpha4, A, C, D, E, I, L, M, N, O, Q, R, S, T, W,
        KeypadEnter, UpArrow, DownArrow, RightArrow, LeftArrow, End, PageUp, PageDown, F3, F11, RightShift, LeftShift,
        Joystick1Button0, Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button4, Joystick1Button5,
        Joystick1Button6, Joystick1Button7, Joystick1Button8, Joystick1Button9, Joystick1Button10, Joystick1Button11,
        Joystick1Button12, Joystick1Button13, Joystick1Button14, Joystick1Button15, Joystick1Button16, Joystick1Button17,
        Joystick1Button18, Joystick1Button19,
        Joystick2Button0, Joystick2Button1, Joystick2Button2, Joystick2Button3, Joystick2Button4, Joystick2Button5,
        Joystick2Button6, Joystick2Button7, Joystick2Button8, Joystick2Button9, Joystick2Button10, Joystick2Button11,
        Joystick2Button12, Joystick2Button13, Joystick2Button14, Joystick2Button15, Joystick2Button16, Joystick2Button17,
        Joystick2Button18, Joystick2Button19,
        Joystick3Button0, Joystick3Button1, Joystick3Button2, Joystick3Button3, Joystick3Button4, Joystick3Button5,
        Joystick3Button6, Joystick3Button7, Joystick3Button8, Joystick3Button9, Joystick3Button10, Joystick3Button11,
        Joystick3Button12, Joystick3Button13, Joystick3Button14, Joystick3Button15, Joystick3Button16, Joystick3Button17,
        Joystick3Button18, Joystick3Button19,
        Joystick4Button0, Joystick4Button1, Joystick4Button2, Joystick4Button3, Joystick4Button4, Joystick4Button5,
        Joystick4Button6, Joystick4Button7, Joystick4Button8, Joystick4Button9, Joystick4Button10, Joystick4Button11,
        Joystick4Button12, Joystick4Button13, Joystick4Button14, Joystick4Button15, Joystick4Button16, Joystick4Button17,
        Joystick4Button18, Joystick4Button19
    }
}
