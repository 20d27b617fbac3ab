using UnityEngine;

/// <summary>
/// The alpha of a CanvasGroup, which fades everything under it.
/// </summary>
public class CanvasGroupAlphaAccessor : IAlphaPropertyAccessor {
    private CanvasGroup mGroup;

    public CanvasGroupAlphaAccessor(CanvasGroup group) {
        this.mGroup = group;
    }

    public float alpha {
        get { return this.mGroup.alpha; }
        set { this.mGroup.alpha = value; }
    }

    public Component alphaComponent { get { return this.mGroup; } }
}
