/*
 * Runs a four card draw. The cards fade in and the player taps one, which flips. The other cards
 * then either flip to reveal their rewards or fade straight out, after which the chosen card moves
 * and scales to the focus point and the button fades in. Each animation is built from ActionRun
 * steps started on this component, and counters shared across their callbacks detect when the last
 * card finishes. InitPanelDrawCards must run first to fill rewardCards and originPositions; Redraw
 * reverses the focus so the remaining cards can be drawn again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DrawRewardCard : MonoBehaviour {
    public event Action<RewardCardController> onAquireRewardEvent;
    public event Action<RewardCardController> onFocusStartEvent;
    public event Action<RewardCardController> onFocusFinishEvent;

    [SerializeField]
    private GameObject button;

    public Vector2 focusScale = new Vector2(1.32f, 1.32f);
    [SerializeField]
    private RectTransform focusPoint;

    /// <summary>
    /// Counts down as each card's flip finishes; the callback that reaches zero starts the fade
    /// out.
    /// </summary>
    private int drawCardFlipCount;
    /// <summary>
    /// Shared by fade out and fade in, and each resets it to zero before counting.
    /// </summary>
    private int drawCardFadingCount;
    /// <summary>
    /// False until the first fade in completes, set false on a tap, and true again only when a
    /// later fade in finishes.
    /// </summary>
    private bool interactable;
    // Hold references from where to fly cards to focus point.
    private Dictionary<GameObject, Vector3> originPositions = new Dictionary<GameObject, Vector3>();
    // ALl four cards
    private RewardCardController[] rewardCards = new RewardCardController[4];
    // The card where the use selected
    private RewardCardController selectedCard;

    /// <summary>
    /// Target for FocusOnSelectedCard; if it is still null when InitPanelDrawCards runs, focusPoint
    /// is used.
    /// </summary>
    public GameObject focus { get; set; }

    /// <summary>
    /// After a tap, true flips the other cards to reveal them and false fades them straight out.
    /// </summary>
    public bool shouldShowUnselectedCards { get; set; }


    public void InitPanelDrawCards(RewardCardController.Reward[] rewards) {
        
        // For now just use default focusPoint.
        if (focus == null) {
            focus = focusPoint.gameObject;
        }

        // Hide button because first no card selected.
        button.SetActive(false);

        // Find out cards gameobject and move each card to original position.
        for (int i = 1; i <= 4; i++) {
            // Requires children named Card1 to Card4, each with RewardCardController and
            // CanvasGroup; a missing child makes Find return null and this line throw.
            RewardCardController card = transform.Find("Card" + i).GetComponent<RewardCardController>();
            this.rewardCards[i - 1] = card;
        }

        for (int i = 0; i < rewardCards.Length; i++) {
            RewardCardController card = rewardCards[i];
            // Dictionary.Add throws on a duplicate key, so InitPanelDrawCards runs once per
            // instance. rewards needs at least four entries.
            originPositions.Add(card.gameObject, card.transform.position);
            // Opacity to zeor for later fading in.
            card.GetComponent<CanvasGroup>().alpha = 0;
            // Init card and bind click event.
            RewardCardController rewardCard = card.GetComponent<RewardCardController>();
            rewardCard.Init(rewards[i]);
            // rewardCard is declared inside the loop, so each listener captures its own card.
            rewardCard.cardBackButton.onClick.AddListener(() => {
                this.OnClickDrawCard(rewardCard);
            });
        }

        FadeInUnselectedCards();
    }

    public void Redraw(RewardCardController.Reward[] rewards) {
        // index advances only for unselected cards: with Card2 selected, Card1, Card3 and Card4
        // get rewards[0], [1] and [2]. A card must have been tapped first, because
        // UnfocusSelectedCard reads selectedCard.
        int index = 0;
        for (int i = 0; i < rewardCards.Length; i++) {
            RewardCardController card = rewardCards[i];
            if (!card.selected) {
                card.Init(rewards[index++]);
            }
        }

        UnfocusSelectedCard();
    }

    private void OnClickDrawCard(RewardCardController card) {
        // Ignores taps until the cards have faded in and during the animations that follow a tap.
        if (!interactable) {
            return;
        }

        interactable = false;

        selectedCard = card;
        selectedCard.selected = true;
        // The reward event fires before any animation starts.
        AquireReward(selectedCard);

        var flipSelectedCard = new ActionRunFlip(this, selectedCard.transform, new Vector3(0, 90, 0), 0.5f);
        if (shouldShowUnselectedCards) {
            var flipUnrevealed = new ActionRunCallFunc(this, () => {
                FlipUnrevealedCards();
            });
            new ActionRunSequence(this, new ActionRun[] {flipSelectedCard, new ActionRunWait(this, 0.5f), flipUnrevealed}).Run();
        } else {
            var fade = new ActionRunCallFunc(this, () => {
                FadeOutUnSelectedCards();
            });
            new ActionRunSequence(this, new ActionRun[] {flipSelectedCard, new ActionRunWait(this, 0.5f), fade}).Run();
        }
    }

    virtual public void FlipUnrevealedCards() {
        float duration = 0.75f;
        this.drawCardFlipCount = 0;
        int delayGrow = 0;
        for (int i = 0; i < this.rewardCards.Length; i++) {
            RewardCardController card = this.rewardCards[i];
            if (!card.selected) {
                this.drawCardFlipCount += 1;
                // Staggers the flips by 0.5625 s each: with three unrevealed cards the delays are
                // 0, 0.5625 and 1.125 s.
                var wait = new ActionRunWait(this, duration * 0.75f * delayGrow++);
                var flip = new ActionRunFlip(this, card.transform, new Vector3(0, 90, 0), duration);
                new ActionRunSequence(this, new ActionRun[]{
                    wait,
                    flip,
                    new ActionRunCallFunc(this, () => {
                        this.drawCardFlipCount -= 1;
                        // The last flip to finish waits one second, then fades out the unselected
                        // cards.
                        if (this.drawCardFlipCount == 0) {
                            new ActionRunSequence(this, new ActionRun[]{
                                new ActionRunWait(this, 1f),
                                new ActionRunCallFunc(this, () => {
                                    FadeOutUnSelectedCards();
                                }),
                            }).Run();
                        }
                    })
                }).Run();
            }
        }
    }

    virtual public void FadeOutUnSelectedCards() {
        drawCardFadingCount = 0;
        int i = 0;
        foreach (RewardCardController card in rewardCards) {
            // Compares with selectedCard rather than the selected flag, so every other card is
            // counted and faded, including any picked in an earlier round.
            if (card != selectedCard) {
                this.drawCardFadingCount++;
                // Make sure all card not fade at the same time.
                var delay = new ActionRunWait(this, 0.2f * i++);
                // With three cards the delays are 0, 0.2 and 0.4 s, and each fade lasts 0.5 s.
                var fadeOut = new ActionRunAlphaChangeTo(this, new CanvasGroupAlphaAccessor(card.GetComponent<CanvasGroup>()), 0, 0.5f);
                new ActionRunSequence(this, new ActionRun[]{
                        delay,
                        fadeOut,
                        new ActionRunCallFunc(this, () => {
                        this.drawCardFadingCount--;
                        // Hidden cards are made active again by FadeInUnselectedCards.
                        card.gameObject.SetActive(false);
                        if (this.drawCardFadingCount == 0) {
                            // Focus starts only after the last fade out, so the chosen card moves
                            // alone.
                            this.FocusOnSelectedCard();
                        }
                    })
                }).Run();
            }
        }
    }

    virtual public void FocusOnSelectedCard() {
        var move = new ActionRunMoveTo(this, selectedCard.transform, focus.transform.position, 0.75f);
        // Only x and y come from focusScale; z stays 1.
        var scale = new ActionRunScaleTo(this, selectedCard.transform, new Vector3(focusScale.x, focusScale.y, 1), 0.75f);
        var groupAlphaAccessor = new CanvasGroupAlphaAccessor(button.GetComponent<CanvasGroup>());
        new ActionRunSequence(this, new ActionRun[] {
            new ActionRunCallFunc(this, () => {
                if (onFocusStartEvent != null) {
                    onFocusStartEvent(selectedCard);
                }
            }),
            new ActionRunSpawn(this, new ActionRun[] {move, scale}),
            // No need to use action run since unity ui button always visible.
            // Use action run for visnial concern, make it looks like fading
            // in the button.
            new ActionRunCallFunc(this, () => {
                button.SetActive(true);
                // Alpha drops to 0 right after activation so that the next step fades the button
                // from invisible to 1 over 0.5 s.
                groupAlphaAccessor.alpha = 0f;
            }),
            new ActionRunAlphaChangeTo(this, groupAlphaAccessor, 1, 0.5f),
            new ActionRunCallFunc(this, () => {
                if (onFocusFinishEvent != null) {
                    onFocusFinishEvent(selectedCard);
                }
            }),
        }).Run();
    }

    virtual public void UnfocusSelectedCard() {
        // Reads the position recorded in InitPanelDrawCards, so selectedCard must be one of the
        // four cards.
        var move = new ActionRunMoveTo(this, selectedCard.transform, originPositions[selectedCard.gameObject], 0.75f);
        var scale = new ActionRunScaleTo(this, selectedCard.transform, new Vector3(1, 1, 1), 0.75f);
        var groupAccessor = new CanvasGroupAlphaAccessor(button.GetComponent<CanvasGroup>());
        var fade = new ActionRunAlphaChangeTo(this, groupAccessor, 0, 0.5f);
        // The button fades out first. Then the card returns to its recorded position and scale 1
        // over 0.75 s, and only then is the button hidden and the remaining cards faded in.
        new ActionRunSequence(this, new ActionRun[] {
                fade,
                new ActionRunSpawn(this, new ActionRun[] {move, scale}),
                new ActionRunCallFunc(this, () => {
                    button.SetActive(false);
                    FadeInUnselectedCards();
                })
        }).Run();
    }

    virtual public void FadeInUnselectedCards() {
        // If every card is already selected, the loop starts nothing and interactable stays false.
        drawCardFadingCount = 0;
        int i = 0;
        foreach (RewardCardController card in rewardCards) {
            // Cards picked in an earlier round keep their reward and stay out.
            if (!card.selected) {
                this.drawCardFadingCount++;
                card.gameObject.SetActive(true);
                // Make sure all card not fade at the same time.
                var delay = new ActionRunWait(this, 0.2f * i++);
                var fadeIn = new ActionRunAlphaChangeTo(this, new CanvasGroupAlphaAccessor(card.GetComponent<CanvasGroup>()), 1, 0.5f);
                new ActionRunSequence(this, new ActionRun[]{
                        delay,
                        fadeIn,
                        new ActionRunCallFunc(this, () => {
                        this.drawCardFadingCount--;
                        if (this.drawCardFadingCount == 0) {
                            this.interactable = true;
                        }
                    })
                }).Run();
            }
        }
    }

    private void AquireReward(RewardCardController selectedCard) {
        // Listeners receive the tapped card itself.
        if (onAquireRewardEvent != null) {
            onAquireRewardEvent(selectedCard);
        }
    }
}
