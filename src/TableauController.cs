using UnityEngine;

/// <summary>
/// Lays the board out for the player's hand. In left-hand mode the stock, waste and foundation
/// bases are mirrored across the board's vertical centre line, which is this object's x. The
/// pyramid is symmetric about that line and stays as it is.
/// </summary>
public class TableauController : MonoBehaviour {
    private static readonly string[] kMirroredContainers = { "Deck", "Foundation" };

    // The scene is laid out for the right hand.
    private bool mLeftHand;

    void Awake() {
        this.UpdateHandMode(Prefs.Instance.GetBool("left_hand_mode"));
    }

    /// <summary>
    /// Moves the card bases at once, so cards can be snapped onto them right after.
    /// </summary>
    public void UpdateHandMode(bool leftHand) {
        if (leftHand == this.mLeftHand) {
            return;
        }
        this.mLeftHand = leftHand;
        float centerX = this.transform.position.x;
        foreach (string containerName in kMirroredContainers) {
            Transform container = GameObject.Find(containerName).transform;
            for (int i = 0; i < container.childCount; i++) {
                Transform cardBase = container.GetChild(i);
                if (cardBase.name.StartsWith("cardbase")) {
                    Vector3 position = cardBase.position;
                    cardBase.position = new Vector3(2 * centerX - position.x, position.y, position.z);
                }
            }
        }
    }
}
