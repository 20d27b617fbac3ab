// Part of the engine stand-in: the input module's part of Unity's event system, for one simulated finger.
namespace UnityEngine.EventSystems {
    /// <summary>
    /// One finger, moved by the Driver: press, move, release, sending the pointer and drag events as the
    /// input module does. A finger on a named UI object (which has no geometry here) stays on that object.
    /// </summary>
    internal class Pointer {
        readonly PointerEventData data = new PointerEventData(EventSystem.current);
        readonly GameObject uiTarget;

        internal Pointer(GameObject uiTarget) {
            this.uiTarget = uiTarget;
            this.data.button = PointerEventData.InputButton.Left;
        }

        void Place(Vector3 world) {
            this.data.position = EventSystem.WorldToScreen(world);
            this.data.worldPosition = new Vector3(world.x, world.y, 0f);
            RaycastResult hit = new RaycastResult();
            hit.gameObject = this.uiTarget != null ? this.uiTarget : EventSystem.HitTest(new Vector2(world.x, world.y));
            this.data.pointerCurrentRaycast = hit;
        }

        /// <summary>Pointer down: the press goes to the handler on the hit object or its parents.</summary>
        internal void Press(Vector3 world) {
            this.Place(world);
            this.data.pressPosition = this.data.position;
            this.data.eligibleForClick = true;
            this.data.dragging = false;
            GameObject over = this.data.pointerCurrentRaycast.gameObject;
            GameObject press = ExecuteEvents.ExecuteHierarchy(over, this.data, ExecuteEvents.pointerDownHandler);
            this.data.pointerPress = press != null ? press : ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            this.data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
        }

        /// <summary>Moves the finger; past the drag threshold the drag begins, then each move is a drag event.</summary>
        internal void Move(Vector3 world) {
            this.Place(world);
            if (this.data.pointerDrag == null) {
                return;
            }
            if (!this.data.dragging) {
                int threshold = EventSystem.current != null ? EventSystem.current.pixelDragThreshold : 10;
                if ((this.data.position - this.data.pressPosition).sqrMagnitude < threshold * threshold) {
                    return;
                }
                ExecuteEvents.Execute(this.data.pointerDrag, this.data, ExecuteEvents.beginDragHandler);
                this.data.dragging = true;
                if (this.data.pointerPress != this.data.pointerDrag) {
                    // Another object took the press: it is released, and no click follows.
                    ExecuteEvents.Execute(this.data.pointerPress, this.data, ExecuteEvents.pointerUpHandler);
                    this.data.eligibleForClick = false;
                    this.data.pointerPress = null;
                }
            }
            ExecuteEvents.Execute(this.data.pointerDrag, this.data, ExecuteEvents.dragHandler);
        }

        /// <summary>
        /// Lifts the finger: after a drag, end drag then pointer up; without one, pointer up then the click
        /// when the finger is still over the pressed object.
        /// </summary>
        internal void Release() {
            this.Place(this.data.worldPosition);
            GameObject over = this.data.pointerCurrentRaycast.gameObject;
            if (this.data.dragging) {
                ExecuteEvents.Execute(this.data.pointerDrag, this.data, ExecuteEvents.endDragHandler);
            }
            ExecuteEvents.Execute(this.data.pointerPress, this.data, ExecuteEvents.pointerUpHandler);
            if (!this.data.dragging && this.data.eligibleForClick && this.data.pointerPress != null
                && this.data.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(over)) {
                ExecuteEvents.Execute(this.data.pointerPress, this.data, ExecuteEvents.pointerClickHandler);
            }
            this.data.dragging = false;
            this.data.eligibleForClick = false;
            this.data.pointerPress = null;
            this.data.pointerDrag = null;
        }
    }
}
