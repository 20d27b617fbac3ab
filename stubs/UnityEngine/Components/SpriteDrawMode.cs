// Part of the engine stand-in: stands in for UnityEngine.SpriteDrawMode.
namespace UnityEngine {
    public enum SpriteDrawMode {
        Simple = 0,
        Sliced = 1,
        Tiled = 2
    }
}
