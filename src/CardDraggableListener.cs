using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Turns the pointer events on a card into CardDragListenerDelegate calls. A press asks
/// OnCardDragWillBegin; only when it allows the drag do OnCardDragBegan and, each drag frame,
/// OnCardDragMoved follow, the card itself following the pointer. The release always ends with
/// OnCardDragEnded, hasMoved true only for a drag that was allowed and moved; anything else counts
/// as a tap.
/// </summary>
public class CardDraggableListener : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler {
    public CardDragListenerDelegate listenerDelegate { get; set; }

    private bool mPressed;
    private bool mDragEnabled;
    private bool mHasMoved;
    private Vector3 mLastPointerWorld;

    public void OnPointerDown(PointerEventData eventData) {
        if (this.mPressed || this.listenerDelegate == null) {
            return;
        }
        CardController card = GetComponent<CardController>();
        if (card != null && !card.interatable) {
            return;
        }
        this.mPressed = true;
        this.mHasMoved = false;
        this.mLastPointerWorld = ToWorld(eventData.position);
        this.mDragEnabled = this.listenerDelegate.OnCardDragWillBegin(gameObject, eventData);
        if (this.mDragEnabled) {
            this.listenerDelegate.OnCardDragBegan(gameObject, eventData, true);
        }
    }

    public void OnBeginDrag(PointerEventData eventData) {
        // Nothing to do: the press has already asked the delegate, and OnDrag moves the card on
        // from the point where it was pressed.
    }

    public void OnDrag(PointerEventData eventData) {
        if (!this.mPressed || !this.mDragEnabled) {
            return;
        }
        Vector3 world = ToWorld(eventData.position);
        Vector3 offset = new Vector3(world.x - this.mLastPointerWorld.x, world.y - this.mLastPointerWorld.y, 0);
        this.mLastPointerWorld = world;
        this.transform.position += offset;
        this.mHasMoved = true;
        this.listenerDelegate.OnCardDragMoved(gameObject, eventData, offset);
    }

    public void OnPointerUp(PointerEventData eventData) {
        this.Release(eventData);
    }

    public void OnEndDrag(PointerEventData eventData) {
        this.Release(eventData);
    }

    void OnDisable() {
        // A card put back in the pool while pressed must not stay pressed when it is reused.
        this.mPressed = false;
    }

    /// <summary>
    /// Ends the gesture once, on whichever of pointer up and end drag comes first.
    /// </summary>
    private void Release(PointerEventData eventData) {
        if (!this.mPressed) {
            return;
        }
        this.mPressed = false;
        this.listenerDelegate.OnCardDragEnded(gameObject, eventData, this.mDragEnabled && this.mHasMoved);
    }

    private static Vector3 ToWorld(Vector2 screenPosition) {
        return Camera.main.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, 0));
    }
}
