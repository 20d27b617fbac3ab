/*
 * Lets an alpha tween read and set a SpriteRenderer's opacity while leaving its red, green and
 * blue channels unchanged.
 */
using UnityEngine;

/// <summary>
/// The alpha of a SpriteRenderer's colour.
/// </summary>
public class SpriteRendererAlphaAccessor : IAlphaPropertyAccessor {
    private SpriteRenderer mRenderer;

    public SpriteRendererAlphaAccessor(SpriteRenderer renderer) {
        this.mRenderer = renderer;
    }

    public float alpha {
        get { return this.mRenderer.color.a; }
        set {
            // Color is a struct that is read as a copy, so the whole colour is written back with
            // only alpha replaced.
            Color c = this.mRenderer.color;
            this.mRenderer.color = new Color(c.r, c.g, c.b, value);
        }
    }

    public Component alphaComponent { get { return this.mRenderer; } }
}
