// Part of the plain stand-in for the Unity engine: Input, holding the keys and mouse buttons the host pressed for one frame, and the mouse position it set.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        BackQuote = 96,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        G = 103,
        H = 104,
        L = 108,
        M = 109,
        Q = 113,
        S = 115,
        T = 116,
        V = 118,
        W = 119,
        X = 120,
        Z = 122,
        KeypadEnter = 271,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308
    }

    // A pressed key is both held and down for the one frame after it was pressed.
    public static class Input
    {
        private static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>();
        private static readonly HashSet<int> _buttons = new HashSet<int>();
        private static Vector3 _mousePosition;

        // In screen pixels; stays where the host last put it.
        public static Vector3 mousePosition
        {
            get { return _mousePosition; }
        }

        public static bool GetKey(KeyCode key)
        {
            return _keys.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return _keys.Contains(key);
        }

        public static bool GetKey(string name)
        {
            return _keys.Contains(ToKeyCode(name));
        }

        public static bool GetKeyDown(string name)
        {
            return _keys.Contains(ToKeyCode(name));
        }

        public static bool GetMouseButtonDown(int button)
        {
            return _buttons.Contains(button);
        }

        internal static void Press(KeyCode key)
        {
            _keys.Add(key);
        }

        internal static void PressButton(int button)
        {
            _buttons.Add(button);
        }

        internal static void MoveMouse(Vector3 position)
        {
            _mousePosition = position;
        }

        internal static void Clear()
        {
            _keys.Clear();
            _buttons.Clear();
        }

        // Unity's key names; the game asks for letters only.
        private static KeyCode ToKeyCode(string name)
        {
            if (name.Length == 1 && name[0] >= 'a' && name[0] <= 'z')
                return (KeyCode)name[0];
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
    }
}
