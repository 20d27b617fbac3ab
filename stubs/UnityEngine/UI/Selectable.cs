// Part of the engine stand-in: stands in for UnityEngine.UI.Selectable, the base of the UI controls.
namespace UnityEngine.UI {
    public class Selectable : MonoBehaviour {
        public bool interactable = true;

        protected bool IsActive() {
            return this.isActiveAndEnabled;
        }

        /// <summary>Interactable, and no enabled CanvasGroup above (or on) it turns interaction off.</summary>
        public bool IsInteractable() {
            for (Transform t = this.transform; t != null; t = t.parent) {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.interactable) {
                    return false;
                }
            }
            return this.interactable;
        }
    }
}
