/*
 * Shows a reward draw that cannot be closed with back, fills the card panel with random rewards
 * and redeems the reward of the card the player picks.
 */
using UnityEngine;

public class DialogDrawRewardController : DialogController
{
    [SerializeField]
    private DrawRewardCard drawRewardCards;

    public override bool backCancelable
    {
        get
        {
            return false;
        }
    }

    protected override void Start()
    {
        base.Start();

        drawRewardCards.onAquireRewardEvent += OnAquireReward;
        drawRewardCards.shouldShowUnselectedCards = true;
        drawRewardCards.InitPanelDrawCards(RewardCardController.CreateRandomRewards(1f));
    }

    private void OnAquireReward(RewardCardController selectedCard)
    {
        RewardCardController.RedeemChestReward(selectedCard.reward);
    }
}
