// Part of the engine stand-in: stands in for UnityEngine.UI.LayoutRebuilder. The stand-in lays nothing
// out, so a rebuild has nothing to do.
namespace UnityEngine.UI {
    public class LayoutRebuilder {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) {
        }
    }
}
