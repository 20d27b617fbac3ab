// Part of the engine stand-in: stands in for UnityEngine.UI.Graphic, the base of the UI's visible parts.
namespace UnityEngine.UI {
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour {
        public Color color = Color.white;

        public RectTransform rectTransform {
            get { return this.transform as RectTransform; }
        }
    }
}
