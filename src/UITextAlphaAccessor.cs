/*
 * Lets the alpha of a UI Text's colour be read and written as one float, through
 * IAlphaPropertyAccessor.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The alpha of a UI Text's colour.
/// </summary>
public class UITextAlphaAccessor : IAlphaPropertyAccessor {
    private Text mText;

    public UITextAlphaAccessor(Text text) {
        this.mText = text;
    }

    public float alpha {
        get { return this.mText.color.a; }
        set {
            Color c = this.mText.color;
            // Color is a struct, so the Text gets a whole new colour that keeps the old red, green
            // and blue.
            this.mText.color = new Color(c.r, c.g, c.b, value);
        }
    }

    public Component alphaComponent { get { return this.mText; } }
}
