/*
 * Runs the end-of-game dialog, which moves through three panels in order: a result panel with
 * moves, time, score and best score; a reward panel showing a chest; and a draw panel where a
 * reward card is picked. The result panel offers a reward button only while the daily and free
 * reward counters in Prefs allow it. The chest then opens at once, or only after a rewarded video
 * finishes. Claiming a card redeems it and updates those counters. The new-game handler may first
 * show a rating prompt, then starts a new normal game or records a daily challenge win and opens
 * that dialog, and finally dismisses this one.
 */
using DragonBones;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;

public class DialogGameResultController : DialogController
{

  [SerializeField]
  private Text _textMove;

  [SerializeField]
  private Text _textTime;

  [SerializeField]
  private Text _textScore;

  [SerializeField]
  private Text _textBestScore;

  /// <summary>
  /// Read only when Start builds the result panel, so it must be set before then. When true, the
  /// best score shown is this game's score rather than the stored one.
  /// </summary>
  public bool isNewBestScore = false;

  /// <summary>
  /// The move, time, score and scoring values are read only when Start builds the result panel.
  /// </summary>
  public int move;

  public int timeSecs;

  public int score;

  /// <summary>
  /// Any method other than STANDARD shows both scores with a leading dollar sign; it also picks the
  /// Prefs key for the stored best.
  /// </summary>
  public ScoringMethod scoringMethod;

  public override bool backCancelable
  {
    get
    {
      // can't cancel the dialog by press back key
      return false;
    }
  }

  /// <summary>
  /// Its mode is read when the result panel is built, so it must be set before Start.
  /// </summary>
  public Game game { get; set; }  // injected

  /// <summary>
  /// Set when the reward panel opens and read later by OnClickButtonChest and AquireReward. It
  /// decides whether the chest waits for a video and which counter a claimed reward increments.
  /// </summary>
  private bool mIsVideoNeeded = false;

  /// <summary>
  /// Computed once in Start. When true, the reward panel adds the activity's chest tag, and coin
  /// rewards use the activity multiplier.
  /// </summary>
  private bool usingActivityConfig;

  /// <summary>
  /// Created only when the activity config is in use, so it may stay null.
  /// </summary>
  private GameObject chestReadyTag;
  /// <summary>
  /// Only the result panel starts visible. The reward date is taken once here, so every daily
  /// comparison in this dialog uses the same day, even if midnight passes while it is open.
  /// </summary>
  protected override void Awake()
  {
    base.Awake();

    panelResult.gameObject.SetActive(true);
    panelReward.gameObject.SetActive(false);
    panelDrawReward.gameObject.SetActive(false);

    mGetRewardDate = System.DateTime.Now;

    // Paired with the GameWinEnd event sent from OnDestroy.
    BannerManager.GetInstance().InjectEvent(BannerManager.SourceEvent.GameWinBegin);
  }

  protected override void OnDestroy()
  {
    BannerManager.GetInstance().InjectEvent(BannerManager.SourceEvent.GameWinEnd);
    // The rewarded-video listener may still be registered if the dialog closes before a video
    // finishes.
    AdManager.GetInstance().RemoveRewardedVideoListener();
    base.OnDestroy();
  }
  // Use this for initialization
  protected override void Start()
  {
    base.Start();
    // All three activity conditions must hold. The result is reused by the reward panel and the
    // draw panel.
    usingActivityConfig = Activity.isReady && Activity.isInValidTime
      && Activity.PrecheckChestOnWin();

    SoundManager.GetInstance().PlayAudio(SoundManager.SoundSourceType.EFFECTS, "dialog_show_game_result");
    InitPanelResult();
  }

  private List<IAlphaPropertyAccessor> mFadeInRows;
  [SerializeField]
  private RectTransform panelResult;
  [SerializeField]
  private RectTransform panelReward;

  [SerializeField]
  private RectTransform panelDrawReward;

  [SerializeField]
  private GameObject buttonNewGameOfResult;

  [SerializeField]
  private GameObject buttonCompleteOfResult;

  [SerializeField]
  private GameObject buttonGetRewardOfResult;

  [SerializeField]
  private GameObject buttonNewGameOfReward;

  [SerializeField]
  private GameObject buttonCompleteOfReward;

  [SerializeField]
  private GameObject buttonNewGameOfDraw;

  [SerializeField]
  private GameObject buttonCompleteOfDraw;

  [SerializeField]
  private DrawRewardCard drawRewardCard;

  private void InitPanelResult()
  {
    panelResult.gameObject.SetActive(true);

    // Exactly one of the three buttons ends up visible. It is get-reward when a reward is
    // available, otherwise new-game in Normal mode, or complete in any other mode.
    bool hasReward = HasReward();
    buttonNewGameOfResult.SetActive(false);
    buttonCompleteOfResult.SetActive(false);
    buttonGetRewardOfResult.SetActive(false);

    (hasReward ?
      buttonGetRewardOfResult :
      (game.mode == Game.Mode.Normal ? buttonNewGameOfResult : buttonCompleteOfResult)).SetActive(true);

    // fill text fields
    _textMove.text = string.Format("{0}", move);
    // Minutes and seconds, each padded to two digits. For example, 125 seconds gives 02:05.
    _textTime.text = string.Format("{0:D2}:{1:D2}", timeSecs / 60, timeSecs % 60);

    if (scoringMethod == ScoringMethod.STANDARD)
    {
      _textScore.text = string.Format("{0}", score);
    }
    else
    {
      _textScore.text = string.Format("${0}", score);
    }

    int bestScore;
    if (isNewBestScore)
    {
      bestScore = score;
    }
    else
    {
      // Otherwise the best stored under this scoring method's key is shown.
      bestScore = Prefs.Instance.GetInt(Prefs.GetBestScoreKey(scoringMethod));
    }

    if (scoringMethod == ScoringMethod.STANDARD)
    {
      _textBestScore.text = string.Format("{0}", bestScore);
    }
    else
    {
      _textBestScore.text = string.Format("${0}", bestScore);
    }

    newRecord.SetActive(isNewBestScore);

    HideUIs();
  }

  /// <summary>
  /// Runs after the result panel is hidden. It finds the two chest armatures by child name and
  /// draws the closed chest on the dialog canvas's own sorting layer and order. The video badge
  /// slot shows only when a video is required.
  /// </summary>
  private void InitPanelReward()
  {
    panelReward.gameObject.SetActive(true);

    mIsVideoNeeded = IsVideoNeeded();

    buttonNewGameOfReward.SetActive(game.mode == Game.Mode.Normal);
    buttonCompleteOfReward.SetActive(game.mode == Game.Mode.DailyChallenge);

    mChestReady = panelReward.Find("ChestReady").GetComponent<UnityArmatureComponent>();
    mChestOpen = panelReward.Find("ChestOpen").GetComponent<UnityArmatureComponent>();

    mChestReady.gameObject.SetActive(true);
    mChestReady.sortingMode = SortingMode.SortByZ;
    mChestReady.sortingLayerName = this.GetComponent<Canvas>().sortingLayerName;
    mChestReady.sortingOrder = this.GetComponent<Canvas>().sortingOrder;

    mChestOpen.gameObject.SetActive(false);
    mChestReady.slotsRoot.transform.Find("shipin").gameObject.SetActive(mIsVideoNeeded);

    if (usingActivityConfig)
    {
      GameObject prefab = Activity.LoadChestOnWinAsset();
      chestReadyTag = GameObject.Instantiate(prefab, panelReward.transform);
    }
  }

  /// <summary>
  /// Handles the draw panel's reward event. It redeems the chosen card, reports backdrop unlocks,
  /// then updates the counters: with a video the daily count restarts at 1 on a new day or
  /// increments, and without one the free count increments. Prefs is saved at the end.
  /// </summary>
  private void AquireReward(RewardCardController selectedCard)
  {
    RewardCardController.Reward reward = selectedCard.reward;

    // 奖励
    RewardCardController.RedeemChestReward(reward);

    // 上传背景解锁統計
    if (reward.rewardType == RewardCardController.RewardType.Backdrop)
    {
      AppUtils.Upload101("solitaire_background_unlock", string.Empty, "3", ThemeParser.GetBean(reward.rewardValue+"").tab, true);
    }

    // 奖励统计
    if (mIsVideoNeeded)
    {
      string lastTime = Prefs.Instance.GetString("get_reward_time_last");

      // Eight digits, the year followed by the zero-padded month and day. This is the same format
      // written below and compared in HasReward.
      string curTime = string.Format("{0}{1:D2}{2:D2}", mGetRewardDate.Year, mGetRewardDate.Month, mGetRewardDate.Day);
      if (!lastTime.Equals(curTime))
      {
        Prefs.Instance.SetInt("get_reward_count_daily", 1);
        Prefs.Instance.SetString("get_reward_time_last", string.Format("{0}{1:D2}{2:D2}", mGetRewardDate.Year, mGetRewardDate.Month, mGetRewardDate.Day));
      }
      else
      {
        Prefs.Instance.SetInt("get_reward_count_daily", Prefs.Instance.GetInt("get_reward_count_daily") + 1);
      }
    }
    else
    {
      Prefs.Instance.SetInt("get_reward_count_free", Prefs.Instance.GetInt("get_reward_count_free") + 1);
    }

    Prefs.Instance.Save();
  }

  /// <summary>
  /// Hides the closed chest and its tag and shows the chest-open armature on the dialog's sorting
  /// layer and order. It plays the noc animation, then waits that animation's duration before
  /// swapping to the draw panel and dealing random rewards.
  /// </summary>
  private void SwitchToDrawCards()
  {
    if (chestReadyTag != null) chestReadyTag.SetActive(false);
    mChestReady.gameObject.SetActive(false);

    mChestOpen.gameObject.SetActive(true);
    mChestOpen.sortingMode = SortingMode.SortByZ;
    mChestOpen.sortingLayerName = this.GetComponent<Canvas>().sortingLayerName;
    mChestOpen.sortingOrder = this.GetComponent<Canvas>().sortingOrder;
    // Reset clears the armature's current animation state before noc fades in.
    mChestOpen.armature.animation.Reset();
    mChestOpen.armature.animation.FadeIn("noc");
    // Hiding the chest button prevents a second open while the animation runs.
    panelReward.Find("ButtonChest").gameObject.SetActive(false);

    ActionRunWait actOpenChest = new ActionRunWait(this, mChestOpen.armature.animation.animations["noc"].duration);
    actOpenChest.doneCallback = (ActionRun act) =>
    {
      panelReward.gameObject.SetActive(false);
      panelDrawReward.gameObject.SetActive(true);
      drawRewardCard.onAquireRewardEvent += AquireReward;

      // Coin rewards are multiplied by the activity's chestOnWinCoinTimes when its chest config is
      // in use, and by 1 otherwise.
      drawRewardCard.InitPanelDrawCards(RewardCardController.CreateRandomRewards(usingActivityConfig ? Activity.chestOnWinCoinTimes : 1f));

      drawRewardCard.shouldShowUnselectedCards = true;

      buttonNewGameOfDraw.SetActive(game.mode == Game.Mode.Normal);
      // Any mode other than Normal shows the complete button.
      buttonCompleteOfDraw.SetActive(game.mode != Game.Mode.Normal);
    };
    actOpenChest.Run();
  }

  [SerializeField]
  private GameObject newRecord;

  /// <summary>
  /// When ads are evaded, only the free allowance counts: a reward is available while fewer than 2
  /// free rewards have been taken. Otherwise it is also available while fewer than 3 video rewards
  /// have been taken today, or when the stored date isn't today. Example: free 2, daily 3, stored
  /// date today gives false.
  /// </summary>
  private bool HasReward()
  {
    string lastRewardDate = Prefs.Instance.GetString("get_reward_time_last");
    string rewardDateString = string.Format("{0}{1:D2}{2:D2}", mGetRewardDate.Year, mGetRewardDate.Month, mGetRewardDate.Day);
    int rewardCountDaily = Prefs.Instance.GetInt("get_reward_count_daily");

    if (AdManager.GetInstance().IsAdEvaded())
    {
      return Prefs.Instance.GetInt("get_reward_count_free") < 2;
    }
    return Prefs.Instance.GetInt("get_reward_count_free") < 2
      || rewardCountDaily < 3
      || !lastRewardDate.Equals(rewardDateString);
  }

  /// <summary>
  /// Once the free counter reaches 2, opening the chest requires a rewarded video.
  /// </summary>
  private bool IsVideoNeeded()
  {
    return Prefs.Instance.GetInt("get_reward_count_free") >= 2;
  }

  /// <summary>
  /// Only a Finished state opens the chest. The listener is removed first, so a later video can't
  /// open it again.
  /// </summary>
  private void OnRewardVideoStateChange(AdManager.RewardedVideoState state, int arg1, int arg2, string extra)
  {
    if (state == AdManager.RewardedVideoState.Finished)
    {
      AdManager.GetInstance().RemoveRewardedVideoListener();
      SwitchToDrawCards();
    }
  }

  /// <summary>
  /// Measures hours since the rating prompt last showed, from install-hour counts. The first prompt
  /// needs 8 hours and the second 48 hours since the first; after two shows the button starts a new
  /// game directly. Example: install hour 30, last show 0, count 0 gives 30, which is at least 8,
  /// so the prompt shows.
  /// </summary>
  public void OnClickButtonNewGame()
  {
    int appInstallTimeHour = AppUtils.GetAppInstallTimeHour();

    // hour since last show
    int lastHour = Prefs.Instance.GetInt("rating_guide_last_show");
    appInstallTimeHour -= lastHour;

    int showCount = Prefs.Instance.GetInt("rating_guide_show_count");
    if ((showCount == 0 && appInstallTimeHour >= 8 + 0)
      || (showCount == 1 && appInstallTimeHour >= 24 + 24))
    {
      ShowRatingDialog(appInstallTimeHour);
    }
    else
    {
      StartNewGame();
    }
  }



  /// <summary>
  /// Each button handler detaches the dismiss listener before opening its follow-up dialog, so that
  /// dialog's dismissal starts the new game and this one's doesn't. The days shown are whole days
  /// in hour plus one; for example, 30 hours gives 2. The show count and hour are saved as soon as
  /// the prompt shows.
  /// </summary>
  private void ShowRatingDialog(int hour)
  {
    DialogController.OnDialogEvent onDialogEvent = (sender, etype) =>
    {
      if (etype == DialogController.EventType.AnimateDismissFinish)
      {
        StartNewGame();
      }
    };

    int days = hour / 24 + 1;

    string format = "YOU HAVE PLAYED SOLITAIRE CLASSIC FOR {0} DAYS. DO YOU ENJOY THIS GAME?";
    DialogController dialogController = DialogTwoButtonsController.Show(
      string.Format(format, days),
      "NOT REALLY", DialogTwoButtonsController.ButtonColor.GREEN,
      "SURE", DialogTwoButtonsController.ButtonColor.YELLOW,
      controller =>
      {
        controller.onDialogEvent -= onDialogEvent;
        ShowFeedBackDialog();
      },
      controller =>
      {
        controller.onDialogEvent -= onDialogEvent;
        ShowStoreGuideDialog();
      }
    );

    dialogController.onDialogEvent += onDialogEvent;

    int showCount = Prefs.Instance.GetInt("rating_guide_show_count");
    Prefs.Instance.SetInt("rating_guide_last_show", AppUtils.GetAppInstallTimeHour());
    Prefs.Instance.SetInt("rating_guide_show_count", showCount + 1);
    Prefs.Instance.Save();

    AppUtils.Upload101WithTab("solitaire_rate_show", string.Empty, 0);
  }

  private void ShowFeedBackDialog()
  {
    // The new game starts only when this dialog finishes its dismiss animation.
    DialogController.OnDialogEvent onDialogEvent = (sender, etype) =>
    {
      if (etype == DialogController.EventType.AnimateDismissFinish)
      {
        StartNewGame();
      }
    };

    GameObject prefab = DialogManager.Instance.LoadDialog("DialogFeedBack");
    DialogController dialogController = DialogManager.Instance.ShowDialog(prefab);
    dialogController.onDialogEvent += onDialogEvent;

    AppUtils.Upload101WithTab("solitaire_feedback_show", string.Empty, 0);
  }

  private void ShowStoreGuideDialog()
  {
    // The new game starts only when this dialog finishes its dismiss animation.
    DialogController.OnDialogEvent onDialogEvent = (sender, etype) =>
    {
      if (etype == DialogController.EventType.AnimateDismissFinish)
      {
        StartNewGame();
      }
    };

    GameObject prefab = DialogManager.Instance.LoadDialog("DialogStoreGuide");
    DialogController dialogController = DialogManager.Instance.ShowDialog(prefab);
    dialogController.onDialogEvent += onDialogEvent;

    AppUtils.Upload101WithTab("solitaire_feedback_show", string.Empty, 0);
  }

  /// <summary>
  /// Swaps the result panel for the reward panel.
  /// </summary>
  public void OnClickButtonGetReward()
  {
    panelResult.gameObject.SetActive(false);
    InitPanelReward();
  }

  /// <summary>
  /// When a video is required, the chest opens only from OnRewardVideoStateChange after the video
  /// finishes; otherwise it opens at once.
  /// </summary>
  public void OnClickButtonChest()
  {
    if (mIsVideoNeeded)
    {
      AdManager.GetInstance().AddRewardedVideoListener(OnRewardVideoStateChange);
      AdManager.GetInstance().ShowRewardedVideo(3);
    }
    else
    {
      SwitchToDrawCards();
    }
  }

  /// <summary>
  /// Emits only the AnimateShowStart event and doesn't call the base method.
  /// </summary>
  protected override void AnimateShow()
  {
    // emit animate show start event
    OnDialogEventImpl(EventType.AnimateShowStart);
  }

  private UnityArmatureComponent mChestOpen;

  private UnityArmatureComponent mChestReady;

  private void HideUIs()
  {
    if (mFadeInRows != null)
    {
      for (int i = 0; i < mFadeInRows.Count; i++)
      {
        mFadeInRows[i].alphaComponent.gameObject.SetActive(false);
      }
    }
  }

  private void FadeInRow(int index)
  {
    ActionRunAlphaChangeTo actFI = new ActionRunAlphaChangeTo(this, this.mFadeInRows[index], 1.0f, 0.15f);
    actFI.doneCallback = (act) =>
    {
      if (index + 1 < mFadeInRows.Count)
      {
        FadeInRow(index + 1);
      }
    };
    actFI.Run();
  }

  /// <summary>
  /// A static check callers can make before showing the dialog. A score equal to the stored best is
  /// not new, and with no stored key any score is new. Example: stored 500 and score 500 gives
  /// false; score 501 gives true.
  /// </summary>
  public static bool IsNewBest(ScoringMethod scoring, int score)
  {
    bool newBest;
    string key = Prefs.GetBestScoreKey(scoring);
    if (Prefs.Instance.ContainsKey(key))
    {
      int bestScore = Prefs.Instance.GetInt(key);
      if (bestScore >= score)
      {
        newBest = false;
      }
      else
      {
        newBest = true;
      }
    }
    else
    {
      newBest = true;
    }
    return newBest;
  }

  private System.DateTime mGetRewardDate;

  /// <summary>
  /// Counts the win toward chests while valid wins are below 7; reaching 3, 5 or 7 sets the
  /// matching daily_chest flag. It returns 1 for a counted win and 0 once 7 have been reached,
  /// while total wins always increase. Example: valid 4 becomes 5, sets daily_chest_5 and returns
  /// 1. The day's record is saved either way.
  /// </summary>
  private int FinishDailyChallengeGame()
  {
    int ret;

    // basics
    int totalWins = Prefs.Instance.GetInt("total_win_token");
    int validWins = Prefs.Instance.GetInt("valid_win_token");
    ++totalWins;

    // next chest info
    string[] chestTag = new string[] { "daily_chest_3", "daily_chest_5", "daily_chest_7" };
    int[] chestEvery = new int[] { 3, 5, 7 };

    if (validWins < chestEvery[chestEvery.Length - 1])
    {
      ++validWins;

      ret = 1; // valid win

      for (int i = 0; i < chestEvery.Length; ++i)
      {
        if (validWins == chestEvery[i])
        {
          Prefs.Instance.SetInt(chestTag[i], 1);
          break;
        }
      }
    }
    else
    {
      ret = 0; // ignore follow ups
    }

    // save results
    DailyChallengeRecords.Instance.AddRecord(game.year, game.month, game.day);
    DailyChallengeRecords.Instance.OutputToPrefs();
    Prefs.Instance.SetInt("total_win_token", totalWins);
    Prefs.Instance.SetInt("valid_win_token", validWins);
    Prefs.Instance.Save();

    return ret;
  }
  /// <summary>
  /// Normal mode starts a game in the stored game mode, using FIVE_RUNS for any other stored value,
  /// and reports only when StartNewGame returns non-null. Daily challenge mode records the win,
  /// then opens the daily challenge dialog with the award. Either way this dialog dismisses.
  /// </summary>
  private void StartNewGame()
  {
    // from mode
    switch (game.mode)
    {
      case Game.Mode.Normal:
        Game.StartGameReturn startGameReturn;
        // to mode

        if (Prefs.Instance.GetInt(Prefs.KEY_GAME_MODE) == (int)GameMode.ONE_RUN)
        {
          startGameReturn = game.StartNewGame(GameMode.ONE_RUN);
        }
        else if (Prefs.Instance.GetInt(Prefs.KEY_GAME_MODE) == (int)GameMode.THREE_RUNS)
        {
          startGameReturn = game.StartNewGame(GameMode.THREE_RUNS);
        }
        else
        {
          startGameReturn = game.StartNewGame(GameMode.FIVE_RUNS);
        }
        if (startGameReturn != null)
        {
          // upload user behavior statistic
          AppUtils.Upload101("solitaire_game_open", string.Empty, "3", StatCode.GetTab(game.mode), true);
        }
        break;

      case Game.Mode.DailyChallenge:
        int award = FinishDailyChallengeGame();
        GameObject prefab = DialogManager.Instance.LoadDialog("DialogDailyChallenge");
        DialogDailyChallengeController dialog =
          DialogManager.Instance.ShowDialog(prefab) as DialogDailyChallengeController;
        dialog.game = game;
        dialog.backToStartNewGame = true;
        dialog.AwardOnStart(game.year, game.month, game.day, award);
        break;
    }
    Dismiss();
  }
}
