// Part of the engine stand-in: stands in for UnityEngine.Renderer (what draws an object; here data only).
namespace UnityEngine {
    public class Renderer : Component {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }
}
