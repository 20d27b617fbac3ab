using System;
using UnityEngine;

/// <summary>
/// A card on the board (prefab "Prefabs/GameCore/PokerCard", with a SpriteRenderer, a Collider2D and
/// a CardDraggableListener). It is bound to the very CardModel held by the board, shows its face or
/// back with the current theme's sprites, and flips and shakes.
/// </summary>
public class CardController : MonoBehaviour {
    // Tint of a card that cannot be picked while the wild card is armed.
    private static readonly Color kDimmedColor = new Color(0.5f, 0.5f, 0.5f, 1f);
    private static readonly Color kNormalColor = new Color(1f, 1f, 1f, 1f);
    // How far (world units) and how often the card swings in a shake.
    private const float kShakeDistance = 0.12f;
    private const int kShakeSwings = 4;
    private const float kShakeSwingDuration = 0.05f;

    private CardModel mData;
    private bool mFrontShown;
    private Sprite mFrontSprite;
    private Sprite mBackSprite;
    private bool mInteractable = true;
    private bool mIsShaking;
    private SpriteRenderer mSpriteRenderer;

    public CardModel data {
        get { return this.mData; }
    }

    /// <summary>
    /// The renderer on the card's root, showing the face or the back.
    /// </summary>
    public SpriteRenderer spriteRenderer {
        get { return this.mSpriteRenderer; }
    }

    /// <summary>
    /// Shows the face (true) or the back (false) at once, and writes the same into data.frontIsShown.
    /// </summary>
    public bool frontShown {
        get { return this.mFrontShown; }
        set {
            this.mFrontShown = value;
            this.mData.frontIsShown = value;
            this.UpdateSprite();
        }
    }

    /// <summary>
    /// The face sprite; a new one shows at once when the card is face up.
    /// </summary>
    public Sprite frontSprite {
        get { return this.mFrontSprite; }
        set {
            this.mFrontSprite = value;
            this.UpdateSprite();
        }
    }

    public Sprite backSprite {
        get { return this.mBackSprite; }
    }

    public bool isShaking {
        get { return this.mIsShaking; }
    }

    /// <summary>
    /// False dims the card and makes it ignore presses (cards that cannot be picked while the wild
    /// card is armed); true restores it.
    /// </summary>
    public bool interatable {
        get { return this.mInteractable; }
        set {
            this.mInteractable = value;
            this.mSpriteRenderer.color = value ? kNormalColor : kDimmedColor;
        }
    }

    void Awake() {
        this.mSpriteRenderer = GetComponent<SpriteRenderer>();
        GameTheme.instance.onThemeChanged += this.OnThemeChanged;
    }

    void OnDestroy() {
        GameTheme.instance.onThemeChanged -= this.OnThemeChanged;
    }

    /// <summary>
    /// Binds the card to the board's own model (no copy) and shows its face or back as the model
    /// says. A pooled card also drops what a previous game left on it.
    /// </summary>
    public void Init(CardModel model) {
        this.mData = model;
        this.mIsShaking = false;
        this.transform.localRotation = Quaternion.identity;
        this.interatable = true;
        this.LoadThemeSprites();
        this.frontShown = model.frontIsShown;
    }

    /// <summary>
    /// A flip that has not started yet: the card turns edge-on, changes sides (face up becomes face
    /// down and the other way round, data.frontIsShown included) and turns back flat. isReversed
    /// turns it the other way round.
    /// </summary>
    public ActionRun CreateFlipAction(bool isReversed, float duration) {
        float angle = isReversed ? -90f : 90f;
        return new ActionRunSequence(this,
            new ActionRunRotateBy(this, this.transform, new Vector3(0, angle, 0), duration / 2),
            new ActionRunCallFunc(this, delegate {
                this.frontShown = !this.frontShown;
            }),
            new ActionRunRotateBy(this, this.transform, new Vector3(0, -angle, 0), duration / 2),
            new ActionRunCallFunc(this, delegate {
                // A flip always ends flat on the table.
                this.transform.localRotation = Quaternion.identity;
            }));
    }

    /// <summary>
    /// Swings the card left and right around where it is, then calls onDone once.
    /// </summary>
    public void Shake(Action onDone) {
        this.mIsShaking = true;
        Vector3 origin = this.transform.position;
        ActionRun[] actions = new ActionRun[kShakeSwings + 2];
        for (int i = 0; i < kShakeSwings; i++) {
            float side = i % 2 == 0 ? 1f : -1f;
            actions[i] = new ActionRunMoveTo(this, this.transform, origin + new Vector3(side * kShakeDistance, 0, 0), kShakeSwingDuration);
        }
        actions[kShakeSwings] = new ActionRunMoveTo(this, this.transform, origin, kShakeSwingDuration);
        actions[kShakeSwings + 1] = new ActionRunCallFunc(this, delegate {
            this.mIsShaking = false;
            if (onDone != null) {
                onDone();
            }
        });
        new ActionRunSequence(this, actions).Run();
    }

    private void LoadThemeSprites() {
        this.mFrontSprite = GameTheme.instance.GetCardFaceSprite(this.mData.id);
        this.mBackSprite = GameTheme.instance.cardBackSprite;
    }

    private void UpdateSprite() {
        this.mSpriteRenderer.sprite = this.mFrontShown ? this.mFrontSprite : this.mBackSprite;
    }

    private void OnThemeChanged() {
        if (this.mData == null) {
            return;
        }
        this.LoadThemeSprites();
        this.UpdateSprite();
    }
}
