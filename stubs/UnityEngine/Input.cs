// Stand-in for the Unity engine API (not Unity's code): pointer and key input, set by the host
// through EngineLoop before each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
    }

    public static class Input
    {
        internal static bool mouseDown;
        internal static bool wasDown;
        internal static Vector3 position;
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get { return position; } }

        public static int touchCount { get { return 0; } }

        public static bool GetMouseButton(int button) { return button == 0 && mouseDown; }

        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown && !wasDown; }

        public static bool GetMouseButtonUp(int button) { return button == 0 && !mouseDown && wasDown; }

        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
    }
}
