using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// What a card's drag listener reports. WillBegin decides whether a press may drag the card; Ended
/// comes on every release, hasMoved telling an allowed drag from a tap.
/// </summary>
public interface CardDragListenerDelegate {
    bool OnCardDragWillBegin(GameObject obj, PointerEventData data);

    void OnCardDragBegan(GameObject obj, PointerEventData data, bool isDragEnable);

    /// <summary>
    /// offset is the world-space distance the card moved in this drag step.
    /// </summary>
    void OnCardDragMoved(GameObject card, PointerEventData data, Vector3 offset);

    void OnCardDragEnded(GameObject sender, PointerEventData data, bool hasMoved);
}
