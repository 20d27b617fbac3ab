// Part of the engine stand-in: UnityEngine.EventSystems.RaycastResult, what lies under a pointer.
namespace UnityEngine.EventSystems {
    /// <summary>The object a pointer hit.</summary>
    public struct RaycastResult {
        public GameObject gameObject;
    }
}
