using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A glowing frame around cards (prefab "Prefabs/Effects/FrameTouchCardGlow"): a sliced
/// SpriteRenderer drawn width × height world units.
/// </summary>
public class FrameHintCard : MonoBehaviour {
    private const string PREFAB_PATH = "Prefabs/Effects/FrameTouchCardGlow";
    // Margin around the framed cards, the same as the glow on a card under a dragged one.
    private const float kPaddingWidth = 0.2f;
    private const float kPaddingHeight = 0.16f;

    public float width;
    public float height;

    void Awake() {
        this.UpdateSize();
    }

    /// <summary>
    /// A new frame around the bounds of all the targets (their colliders, or their sprites when they
    /// have no collider).
    /// </summary>
    public static GameObject CreateGameObjectObject(List<GameObject> targets) {
        Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        foreach (GameObject target in targets) {
            Collider2D collider = target.GetComponent<Collider2D>();
            Bounds bounds = collider != null ? collider.bounds : target.GetComponent<SpriteRenderer>().bounds;
            min = Vector3.Min(min, bounds.center - bounds.size / 2);
            max = Vector3.Max(max, bounds.center + bounds.size / 2);
        }
        GameObject frame = Object.Instantiate(Resources.Load<GameObject>(PREFAB_PATH), (min + max) / 2, new Quaternion());
        FrameHintCard hintCard = frame.GetComponent<FrameHintCard>();
        hintCard.width = max.x - min.x + kPaddingWidth;
        hintCard.height = max.y - min.y + kPaddingHeight;
        hintCard.UpdateSize();
        return frame;
    }

    /// <summary>
    /// An action, not yet run, that fades the frame out and back in, times times, each pulse taking
    /// duration seconds.
    /// </summary>
    public ActionRun CreateFadeInOutAction(int times, float duration) {
        IAlphaPropertyAccessor alpha = new SpriteRendererAlphaAccessor(GetComponent<SpriteRenderer>());
        ActionRun pulse = new ActionRunSequence(this,
            new ActionRunAlphaChangeTo(this, alpha, 0f, duration / 2),
            new ActionRunAlphaChangeTo(this, alpha, 1f, duration / 2));
        return new ActionRunRepeat(this, pulse, times);
    }

    private void UpdateSize() {
        GetComponent<SpriteRenderer>().size = new Vector2(this.width, this.height);
    }
}
