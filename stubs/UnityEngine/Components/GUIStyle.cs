// Part of the engine stand-in: stands in for UnityEngine.GUIStyle (immediate-mode GUI styling; data only).
namespace UnityEngine {
    public class GUIStyle {
        public string name = "";
        public int fontSize;
        public RectOffset padding = new RectOffset();

        public GUIStyle() {
        }

        /// <summary>A style named after one of the skin's (e.g. "button").</summary>
        public GUIStyle(string styleName) {
            this.name = styleName;
        }
    }
}
