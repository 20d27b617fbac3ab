// Part of the engine stand-in: stands in for UnityEngine.TextMesh (3D text in the world).
namespace UnityEngine {
    public sealed class TextMesh : Component {
        public string text = "";
    }
}
