// Stand-in for the Unity engine: Input, set by the host for the next frame (keys pressed, touches).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Mouse0 = 323, Mouse1 = 324
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static readonly List<Touch> current = new List<Touch>();

        /// <summary>Host: the key goes down in the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            pressed.Add(key);
        }

        /// <summary>Host: a touch at screen position (x, y) in the next frame.</summary>
        public static void AddTouch(float x, float y, TouchPhase phase)
        {
            current.Add(new Touch { position = new Vector2(x, y), phase = phase });
        }

        internal static void EndFrame()
        {
            pressed.Clear();
            current.Clear();
        }

        public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
        public static Touch[] touches { get { return current.ToArray(); } }
    }
}
