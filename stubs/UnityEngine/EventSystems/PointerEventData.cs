// Part of the engine stand-in: UnityEngine.EventSystems.PointerEventData, one finger's press, drag and release.
namespace UnityEngine.EventSystems {
    /// <summary>
    /// The state of one pointer as its handlers see it. Positions are in screen pixels (1080x1920);
    /// <see cref="worldPosition"/> (a stand-in extra) is the same point in world space.
    /// </summary>
    public class PointerEventData : BaseEventData {
        public enum InputButton { Left = 0 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) {
        }

        public InputButton button { get; set; }
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        /// <summary>The pointer's position in world space (z = 0).</summary>
        public Vector3 worldPosition { get; set; }
        public bool dragging { get; set; }
        public bool eligibleForClick { get; set; }
        /// <summary>The object that received the pointer down (or would take the click).</summary>
        public GameObject pointerPress { get; set; }
        /// <summary>The object that receives the drag events.</summary>
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
    }
}
