// Engine stand-in: UnityEngine.Input and KeyCode. No device: keys are pressed by the driver, one frame each.
using System.Collections.Generic;

namespace UnityEngine {
    public enum KeyCode {
        Escape = 27,
    }

    public static class Input {
        static readonly HashSet<KeyCode> s_Queued = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Current = new HashSet<KeyCode>();

        /// <summary>The key reads as released (GetKeyUp) during the next frame only.</summary>
        internal static void Press(KeyCode key) {
            s_Queued.Add(key);
        }

        public static bool GetKeyUp(KeyCode key) {
            return s_Current.Contains(key);
        }

        internal static void BeginFrame() {
            s_Current.UnionWith(s_Queued);
            s_Queued.Clear();
        }

        internal static void EndFrame() {
            s_Current.Clear();
        }
    }
}
