// Engine stand-in: UnityEngine.Input and KeyCode. No device: keys are pressed by the driver, one frame each.
using System.Collections.Generic;

namespace UnityEngine {
    public enum KeyCode {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Menu = 319,
        Mouse0 = 323, Mouse1 = 324,
    }

    public static class Input {
        static readonly HashSet<KeyCode> s_Queued = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Current = new HashSet<KeyCode>();
        internal static Vector3 s_MousePosition;

        /// <summary>The key reads as pressed and released (down, held and up) during the next frame only.</summary>
        internal static void Press(KeyCode key) {
            s_Queued.Add(key);
        }

        public static bool GetKeyDown(KeyCode key) {
            return s_Current.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key) {
            return s_Current.Contains(key);
        }

        public static bool GetKey(KeyCode key) {
            return s_Current.Contains(key);
        }

        public static Vector3 mousePosition {
            get { return s_MousePosition; }
        }

        public static int touchCount {
            get { return 0; }
        }

        internal static void BeginFrame() {
            s_Current.UnionWith(s_Queued);
            s_Queued.Clear();
        }

        internal static void EndFrame() {
            s_Current.Clear();
        }

        internal static void Reset() {
            s_Queued.Clear();
            s_Current.Clear();
            s_MousePosition = Vector3.zero;
        }
    }
}
