// Part of the engine stand-in: stands in for UnityEngine.RenderMode (how a Canvas is placed).
namespace UnityEngine {
    public enum RenderMode {
        ScreenSpaceCamera = 1
    }
}
