// Part of the engine stand-in: stands in for UnityEngine.CanvasGroup (alpha and interaction of a UI subtree).
namespace UnityEngine {
    public sealed class CanvasGroup : Behaviour {
        public float alpha = 1f;
        public bool interactable = true;
    }
}
