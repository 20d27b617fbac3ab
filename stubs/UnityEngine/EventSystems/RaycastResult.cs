// Part of the engine stand-in: UnityEngine.EventSystems.RaycastResult, what lies under a pointer.
namespace UnityEngine.EventSystems {
    /// <summary>The object a pointer hit, and where.</summary>
    public struct RaycastResult {
        public GameObject gameObject;
        public Vector3 worldPosition;
        public Vector2 screenPosition;

        public bool isValid {
            get { return this.gameObject != null; }
        }
    }
}
