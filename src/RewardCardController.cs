using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One of the four reward cards of DrawRewardCard (children Card1..Card4, each with a CanvasGroup).
/// The card lies face down, its back being the button that picks it; when DrawRewardCard flips it
/// (ActionRunFlip turns it edge-on and back), the face with the reward shows from the turning point.
/// </summary>
public class RewardCardController : MonoBehaviour {
    public enum RewardType {
        Coins,
        Backdrop,
    }

    /// <summary>
    /// A number of coins, or the item id of a backdrop.
    /// </summary>
    public class Reward {
        public RewardType rewardType;
        public int rewardValue;

        public Reward(RewardType rewardType, int rewardValue) {
            this.rewardType = rewardType;
            this.rewardValue = rewardValue;
        }
    }

    private static readonly int[] kCoinAmounts = { 20, 50, 100, 200 };

    public Button cardBackButton;
    [SerializeField]
    private GameObject front;
    [SerializeField]
    private Text textReward;
    [SerializeField]
    private GameObject iconCoins;
    [SerializeField]
    private GameObject iconBackdrop;

    private bool mRevealed;
    private float mLastTurn;

    public Reward reward { get; private set; }

    public bool selected { get; set; }

    /// <summary>
    /// Four rewards: coins (times coinMultiplier), one of them being a backdrop the player can only
    /// win and has not got yet, when there is one.
    /// </summary>
    public static Reward[] CreateRandomRewards(float coinMultiplier) {
        Reward[] rewards = new Reward[4];
        for (int i = 0; i < rewards.Length; i++) {
            int coins = kCoinAmounts[Random.Range(0, kCoinAmounts.Length)];
            rewards[i] = new Reward(RewardType.Coins, Mathf.RoundToInt(coins * coinMultiplier));
        }
        List<int> backdrops = new List<int>();
        foreach (string id in ThemeLocalConfigReader.GetLocalResourceArray(ThemeConfigType.Backdrop)) {
            ThemeBean bean = ThemeParser.GetBean(id);
            if ((bean.winCount > 0 || bean.price > 0) && OwnedItems.GetInstance().GetOwnedCount(bean.id) == 0) {
                backdrops.Add(bean.id);
            }
        }
        if (backdrops.Count > 0) {
            rewards[Random.Range(0, rewards.Length)] = new Reward(RewardType.Backdrop, backdrops[Random.Range(0, backdrops.Count)]);
        }
        return rewards;
    }

    /// <summary>
    /// Grants a reward: the coins into the wallet, or the backdrop into the owned items.
    /// </summary>
    public static void RedeemChestReward(Reward reward) {
        if (reward.rewardType == RewardType.Coins) {
            ResourceController.GetInstance().GainCoins(reward.rewardValue, StatCode.TAB_COINS_CHANGE_CHEST_REWARD);
        } else {
            OwnedItems.GetInstance().SetOwnedCount(reward.rewardValue, 1);
            OwnedItems.GetInstance().OutputToPrefs();
            Prefs.Instance.Save();
        }
    }

    /// <summary>
    /// Puts a reward on the card and lays it face down.
    /// </summary>
    public void Init(Reward reward) {
        this.reward = reward;
        bool isCoins = reward.rewardType == RewardType.Coins;
        this.textReward.text = isCoins ? "+" + reward.rewardValue : "NEW BACKDROP";
        this.iconCoins.SetActive(isCoins);
        this.iconBackdrop.SetActive(!isCoins);
        this.mRevealed = false;
        this.mLastTurn = 0f;
        this.ShowFace(false);
    }

    void LateUpdate() {
        // A flip turns the card edge-on and back: once it starts turning back, the face is up.
        float turn = this.transform.localEulerAngles.y;
        if (!this.mRevealed && turn < this.mLastTurn) {
            this.mRevealed = true;
            this.ShowFace(true);
        }
        this.mLastTurn = turn;
    }

    private void ShowFace(bool faceUp) {
        this.front.SetActive(faceUp);
        this.cardBackButton.gameObject.SetActive(!faceUp);
    }
}
