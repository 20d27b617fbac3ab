// Part of the engine stand-in: stands in for UnityEngine.UI.CanvasScaler (data only: nothing is laid out).
namespace UnityEngine.UI {
    public class CanvasScaler : MonoBehaviour {
        public enum ScaleMode { ScaleWithScreenSize = 1 }

        public enum ScreenMatchMode { MatchWidthOrHeight = 0 }

        public ScaleMode uiScaleMode;
        public ScreenMatchMode screenMatchMode;
        public Vector2 referenceResolution = new Vector2(800f, 600f);
        public float referencePixelsPerUnit = 100f;
    }
}
