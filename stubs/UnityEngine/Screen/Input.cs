// Stand-in for Unity's Input (mouse and keys) and KeyCode. The state comes from InputSimulator,
// which the host's typed lines and the tests drive; presses and releases are seen for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        internal static Vector3 mouse;
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), last = new HashSet<KeyCode>(),
            down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get { return mouse; } }
        public static bool anyKeyDown { get { return down.Count > 0; } }

        public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return up.Contains(KeyCode.Mouse0 + button); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        // Start of each frame: what changed since the last frame becomes this frame's down/up.
        internal static void BeginFrame()
        {
            down.Clear(); up.Clear();
            foreach (var k in held) if (!last.Contains(k)) down.Add(k);
            foreach (var k in last) if (!held.Contains(k)) up.Add(k);
            last.Clear(); last.UnionWith(held);
        }

        internal static void Clear()
        {
            mouse = Vector3.zero; held.Clear(); last.Clear(); down.Clear(); up.Clear();
        }
    }
}
