// Part of the engine stand-in: stands in for UnityEngine.TextureFormat.
namespace UnityEngine {
    public enum TextureFormat {
        RGBA32 = 4
    }
}
