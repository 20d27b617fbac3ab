// Part of the engine stand-in: stands in for UnityEngine.GUILayout. The stand-in's loop never calls
// OnGUI and draws nothing, so no control is shown or pressed.
namespace UnityEngine {
    public static class GUILayout {
        public static void Label(string text, GUIStyle style) {
        }

        /// <summary>The text as it stands: nothing is typed into an undrawn field.</summary>
        public static string TextField(string text, GUIStyle style) {
            return text;
        }

        /// <summary>False: an undrawn button is never pressed.</summary>
        public static bool Button(string text, GUIStyle style) {
            return false;
        }
    }
}
