// Part of the engine stand-in: stands in for UnityEngine.UI.RawImage (a texture shown in the UI).
namespace UnityEngine.UI {
    public class RawImage : MaskableGraphic {
        public Texture texture;
    }
}
