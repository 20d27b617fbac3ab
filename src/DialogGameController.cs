/*
 * Runs the game menu dialog, which starts or replays a game, picks the game mode with three
 * toggles, opens the daily challenge or settings, and starts purchases. Awake and OnPurchaseUpdate
 * hide the remove-ads button and the promotion when products are owned. Start syncs the toggles
 * with the saved mode, chooses the header from the loaded native ad and can add an event asset to
 * the frame. Each layout change sets needRebuild, and LateUpdate rebuilds the frame layout once
 * and clears the flag. The purchase listener added in Awake is removed in OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogGameController : DialogController
{
    private const string TAG = "[DialogGameController]";

    /// <summary>
    /// Header kinds read by UpdateHeader; 0 makes UpdateHeader return without changing anything.
    /// </summary>
    public const int HEADER_TYPE_UNKONW = 0;
    public const int HEADER_TYPE_NO_AD  = 1;
    public const int HEADER_TYPE_FB     = 2;
    public const int HEADER_TYPE_MOPUB  = 3;

    /// <summary>
    /// Set by whoever opens the dialog; the button handlers call into it and hand it on to the
    /// dialogs they open.
    /// </summary>
    [HideInInspector]
    public  Game game;

    [SerializeField]
    private Graphic redDot;
    [SerializeField]
    private GameObject _mainFrame;
    [SerializeField]
    private GameObject _frame;
    [SerializeField]
    private GameObject _promotion;
    [SerializeField]
    private GameObject fbHeader;
    [SerializeField]
    private GameObject mopubHeader;
    [SerializeField]
    private GameObject normalHeader;
    [SerializeField]
    private Toggle toggleOneSuit;
    [SerializeField]
    private Toggle toggleTwoSuit;
    [SerializeField]
    private Toggle toggleFourSuit;

    /// <summary>
    /// Guard flags: while one is true, the matching toggle handler still adjusts interactability
    /// but does not write the game mode to Prefs.
    /// </summary>
    private bool mDontTriggerToggleOneSuit;
    private bool mDontTriggerToggleTwoSuit;
    private bool mDontTriggerToggleFourSuit;

    /// <summary>
    /// Set after any layout-affecting change and consumed by LateUpdate, so several changes in one
    /// frame cost a single rebuild.
    /// </summary>
    private bool needRebuild = false;

    private int mHeaderType;

    /// <summary>
    /// Frame heights with and without an ad; their difference drives the shrink in UpdateHeader.
    /// </summary>
    private const int HEIGHT_FRAME_NO_AD = 1290;
    private const int HEIGHT_FRAME_AD    = 1611;
    
    /// <summary>
    /// Setting the property applies the header at once through UpdateHeader.
    /// </summary>
    public int headerType
    {
        get
        {
            return mHeaderType;
        }
        set
        {
            mHeaderType = value;
            UpdateHeader();
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // Owning any of these three products counts as owning ad removal.
        if (IapManager.IsPurchased(IapManager.PRODUCT_ID_REMOVE_ADS) || IapManager.IsPurchased(IapManager.PRODUCT_ID_UNLOCK_ALL) || IapManager.IsPurchased(IapManager.PRODUCT_ID_UNLOCK_ALL_THEME))
        {
            RemoveButtonRemoveAds();
        }

        if (IapManager.IsPurchased(IapManager.PRODUCT_ID_UNLOCK_ALL))
        {
            Debug.Log(TAG + "BigPack is Purchased");
            _promotion.SetActive(false);
        }
        else
        {
            Debug.Log(TAG + "BigPack is not Purchased");
        }

        RemoveButtonRemoveAds();
        _promotion.SetActive(false);

        // Paired with the removal in OnDestroy so the callback does not outlive the dialog.
        IapManager.AddPurchaseUpdateListener(OnPurchaseUpdate);
    }

    protected override void Start()
    {
        // Setting isOn below can raise the toggles' value-changed events; the flags keep those
        // handlers from saving a mode that is only being read.
        mDontTriggerToggleOneSuit = true;
        mDontTriggerToggleTwoSuit = true;
        mDontTriggerToggleFourSuit = true;
        toggleOneSuit.isOn = Prefs.Instance.GetInt(Prefs.KEY_GAME_MODE) == (int)GameMode.ONE_RUN;
        // toggleTwoSuit stands for THREE_RUNS and toggleFourSuit for FIVE_RUNS; a saved value
        // matching none of the three leaves all toggles off.
        toggleTwoSuit.isOn = Prefs.Instance.GetInt(Prefs.KEY_GAME_MODE) == (int)GameMode.THREE_RUNS;
        toggleFourSuit.isOn = Prefs.Instance.GetInt(Prefs.KEY_GAME_MODE) == (int)GameMode.FIVE_RUNS;

        // The active mode's toggle is locked so it cannot be switched off directly; choosing
        // another toggle unlocks it.
        toggleOneSuit.interactable = !toggleOneSuit.isOn;
        toggleTwoSuit.interactable = !toggleTwoSuit.isOn;
        toggleFourSuit.interactable = !toggleFourSuit.isOn;
        mDontTriggerToggleOneSuit = false;
        mDontTriggerToggleTwoSuit = false;
        mDontTriggerToggleFourSuit = false;
        base.Start();

        UpdateRedDot();

        AdManager adMgr = AdManager.GetInstance();
        // The native ad is only inspected when ads are neither removed nor evaded and the
        // game-menu slot has one loaded; otherwise the plain header is used.
        if (adMgr.IsAdRemoved() == false &&
            adMgr.IsAdEvaded() == false &&
            adMgr.IsAdLoaded(AdManager.AdEntry.GameMenu) == true)
        {
            // Reaches the Android activity through JNI and asks it for the ad object of the
            // game-menu slot.
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject adObject = activity.Call<AndroidJavaObject>("getAdObject", AdManager.GetInstance().GetAdVmid(AdManager.AdEntry.GameMenu));
            print("adobj is null = " + (adObject == null));
            if (adObject != null)
            {
                // The header follows the ad's Java class name: "facebook" or "gms" selects the FB
                // header, "mopub" the MoPub header, anything else the plain one.
                string adClassName = adObject.Call<AndroidJavaObject>("getClass").Call<string>("getCanonicalName");
                print("ad class name = " + adClassName);
                if (adClassName.Contains("facebook"))
                {
                    headerType = DialogGameController.HEADER_TYPE_FB;
                }
                else if (adClassName.Contains("mopub"))
                {
                    headerType = DialogGameController.HEADER_TYPE_MOPUB;
                }
                else if (adClassName.Contains("gms"))
                {
                    headerType = DialogGameController.HEADER_TYPE_FB;
                }
                else
                {
                    headerType = DialogGameController.HEADER_TYPE_NO_AD;
                }
            }
            else
            {
                headerType = DialogGameController.HEADER_TYPE_NO_AD;
            }            
        }
        else
        {
            headerType = DialogGameController.HEADER_TYPE_NO_AD;
        }

        // When the event is ready, inside its time window and passes its precheck, its menu asset
        // takes the promotion's place inside the frame.
        if (Activity.isReady && Activity.isInValidTime && Activity.PrecheckGameMenu())
        {
            GameObject go = Activity.LoadGameMenuAsset();
            _promotion.SetActive(false);
            Instantiate(go, _frame.transform);
        }

        // The show stat is only sent if the promotion is still active after the steps above.
        if (_promotion.activeSelf)
        {
            AppUtils.Upload101("solitaire_eventgift_show", string.Empty, string.Empty, 2, true);
        }

        // Flagged last so LateUpdate rebuilds after the header and event content are in place.
        needRebuild = true;
    }

    private void LateUpdate()
    {
        if (needRebuild)
        {
            // Forces the UI layout of the frame to be recomputed now, so hidden or added children
            // do not leave gaps until a later layout pass.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_frame.GetComponent<RectTransform>());
            needRebuild = false;
        }
    }

    protected override void OnDestroy()
    {
        IapManager.RemovePurchaseUpdateListener(OnPurchaseUpdate);
        base.OnDestroy();
    }

    public void OnClickButtonNewGame()
    {
        Game.StartGameReturn ret;
        // Any saved mode other than THREE_RUNS or FIVE_RUNS falls back to ONE_RUN.
        if (Prefs.Instance.GetInt(Prefs.KEY_GAME_MODE) == (int)GameMode.THREE_RUNS)
        {
            ret = game.StartNewGame(GameMode.THREE_RUNS);
        }
        else if (Prefs.Instance.GetInt(Prefs.KEY_GAME_MODE) == (int)GameMode.FIVE_RUNS)
        {
            ret = game.StartNewGame(GameMode.FIVE_RUNS);
        }
        else
        {
            ret = game.StartNewGame(GameMode.ONE_RUN);
        }
        // A null return sends no open stat; the dialog closes in both cases.
        if (ret != null)
        {
            AppUtils.Upload101("solitaire_game_open", string.Empty, "1", StatCode.GetTab(game.mode), true);
        }
        Dismiss();
    }

    public void OnClickButtonReplay()
    {
        Game.StartGameReturn ret = game.RestartGame();
        if (ret != null)
        {
            AppUtils.Upload101("solitaire_game_open", string.Empty, "1", StatCode.GetTab(game.mode), true);
        }
        Dismiss();
    }

    public void OnClickDailyChallenge()
    {
        // This dialog is dismissed before the next one is loaded and shown, and the game reference
        // is passed to the new dialog.
        Dismiss();
        GameObject dialogGo = DialogManager.Instance.LoadDialog("DialogDailyChallenge");
        DialogDailyChallengeController dialog = DialogManager.Instance.ShowDialog(dialogGo) as DialogDailyChallengeController;
        dialog.game = game;
        AppUtils.Upload101WithEntrance("solitaire_daily_enter", string.Empty, "1");
    }

    public void OnClickSettings()
    {
        Dismiss();
        GameObject dialogGo = DialogManager.Instance.LoadDialog("DialogSettings");
        DialogSettingsController dialog = DialogManager.Instance.ShowDialog(dialogGo) as DialogSettingsController;
        dialog.game = game;
    }

    /// <summary>
    /// The button itself is hidden in OnPurchaseUpdate when a successful update for this product
    /// arrives.
    /// </summary>
    public void OnClickButtonRemoveAds()
    {
        IapManager.Purchase(IapManager.PRODUCT_ID_REMOVE_ADS);
        AppUtils.Upload101("solitaire_pay_click", string.Empty, "1", 1, false);
    }

    /// <summary>
    /// Hides the child by name under the main frame; a missing child is ignored.
    /// </summary>
    private void RemoveButtonRemoveAds()
    {
        RemoveButton("ButtonRemoveAds");
    }

    public void OnClickBigPack()
    {
        IapManager.Purchase(IapManager.PRODUCT_ID_UNLOCK_ALL);
        AppUtils.Upload101("solitaire_pay_click", string.Empty, "1", 6, false);
    }

    private void UpdateRedDot()
    {
        // The stored value is compared with today's local date written as year-month-day with
        // zero-padded month and day, so the dot shows whenever no entry is recorded for today,
        // including when nothing is stored.
        string lastEntryTime = Prefs.Instance.GetString(Prefs.KEY_CHALLENGE_ENTRY_TIME_LAST);
        DateTime currentTime = DateTime.Now;
        string currentTimeString = string.Format("{0}-{1:D2}-{2:D2}", currentTime.Year, currentTime.Month, currentTime.Day);
        redDot.gameObject.SetActive(lastEntryTime != currentTimeString);
    }

    private void OnPurchaseUpdate(int id, bool purchased)
    {
        // Only a successful purchase hides anything; an update with purchased false leaves the
        // buttons as they are.
        if (id == IapManager.PRODUCT_ID_REMOVE_ADS || id == IapManager.PRODUCT_ID_UNLOCK_ALL || id == IapManager.PRODUCT_ID_UNLOCK_ALL_THEME)
        {
            if (purchased == true)
            {
                RemoveButtonRemoveAds();
            }
        }

        if (id == IapManager.PRODUCT_ID_UNLOCK_ALL)
        {
            if (purchased == true)
            {
                _promotion.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Switches the menu to its challenge form: settings, challenge entry and suit toggles are
    /// hidden and the new-game button is swapped for a quit button.
    /// </summary>
    public void ShowDailyChallengeLayout()
    {
        RemoveButton("ButtonSettings");
        RemoveButton("ButtonDailyChallenge");
        RemoveButton("ItemToggleCardSuit");
        _mainFrame.transform.Find("ButtonNew").gameObject.SetActive(false);
        _mainFrame.transform.Find("ButtonQuitChallenge").gameObject.SetActive(true);
        needRebuild = true;
    }

    public void OnClickQuitChallenge()
    {
        // This dialog closes at once; the callback given after the button labels reopens the daily
        // challenge dialog, flagged to return to a new game.
        DialogTwoButtonsController.Show(
            "DAILY CHALLENGE HAS NOT COMPLETED, DO YOU WANT TO LEAVE?",
            "LEAVE",
            DialogTwoButtonsController.ButtonColor.GREEN,
            "KEEP",
            DialogTwoButtonsController.ButtonColor.GREEN,
            (DialogController a) => {
                GameObject dialogGo = DialogManager.Instance.LoadDialog("DialogDailyChallenge");
                DialogDailyChallengeController dialog = DialogManager.Instance.ShowDialog(dialogGo) as DialogDailyChallengeController;
                dialog.game = game;
                dialog.backToStartNewGame = true;
            },
            null);
        Dismiss();
    }

    /// <summary>
    /// Hides rather than destroys, and flags a rebuild only when the child exists.
    /// </summary>
    private void RemoveButton(string buttonName)
    {
        Transform buttonTransform = _mainFrame.transform.Find(buttonName);
        if(buttonTransform != null)
        {
            buttonTransform.gameObject.SetActive(false);
            needRebuild = true;
        }
    }

    /**
     * 
     * HEADER_TYPE_UNKONW = 0;
       HEADER_TYPE_NO_AD  = 1;
       HEADER_TYPE_FB     = 2;
       HEADER_TYPE_MOPUB  = 3;
     */
    private void UpdateHeader()
    {
        // Without normalHeader nothing changes, including needRebuild.
        if(normalHeader != null)
        {
            Debug.Log("UpdateHeader -> currentHeaderType = " + headerType);
            if(headerType == HEADER_TYPE_UNKONW)
            {
                return;
            }
            // For types 1 to 3 exactly one of the three headers is visible.
            normalHeader.SetActive(headerType == HEADER_TYPE_NO_AD);
            fbHeader.SetActive(headerType == HEADER_TYPE_FB);
            mopubHeader.SetActive(headerType == HEADER_TYPE_MOPUB);

            if(headerType == HEADER_TYPE_NO_AD)
            {
                Vector2 max = _frame.GetComponent<Image>().rectTransform.offsetMax;
                Vector2 min = _frame.GetComponent<Image>().rectTransform.offsetMin;

                // The difference is 1611 − 1290 = 321, and integer halving gives 160, so the top
                // edge moves down 160 and the bottom edge up 160, 320 in all. The offsets change
                // from their current values, so each call with NO_AD shrinks the frame again.
                int height = HEIGHT_FRAME_AD - HEIGHT_FRAME_NO_AD;
                _frame.GetComponent<Image>().rectTransform.offsetMax = new Vector2(max.x, max.y - height / 2);
                _frame.GetComponent<Image>().rectTransform.offsetMin = new Vector2(min.x, min.y + height / 2);
            }
            needRebuild = true;
        }
    }

    private void OnClickCloseAd()
    {
        // The field is set directly, so the frame shrinks once, in this UpdateHeader call.
        mHeaderType = DialogGameController.HEADER_TYPE_NO_AD;
        UpdateHeader();
    }

    /// <summary>
    /// Ignores the event of a toggle being switched off; for the one switched on, it locks that
    /// toggle, unlocks the others and, unless the guard flag is set, saves ONE_RUN as the game mode
    /// and persists Prefs.
    /// </summary>
    public void OnClickToggleOneSuit(bool isOn)
    {
        if(isOn == false)
        {
            return;
        }
        toggleOneSuit.interactable = false;
        toggleTwoSuit.interactable = true;
        toggleFourSuit.interactable = true;
        if(mDontTriggerToggleOneSuit == false)
        {
            Prefs.Instance.SetInt(Prefs.KEY_GAME_MODE, (int)GameMode.ONE_RUN);
            Prefs.Instance.Save();
        }
    }

    /// <summary>
    /// Same pattern as the one-suit handler, saving THREE_RUNS.
    /// </summary>
    public void OnClickToggleTwoSuit(bool isOn)
    {
        if (isOn == false)
        {
            return;
        }
        toggleOneSuit.interactable = true;
        toggleTwoSuit.interactable = false;
        toggleFourSuit.interactable = true;
        if (mDontTriggerToggleTwoSuit == false)
        {
            Prefs.Instance.SetInt(Prefs.KEY_GAME_MODE, (int)GameMode.THREE_RUNS);
            Prefs.Instance.Save();
        }
    }

    /// <summary>
    /// Same pattern as the one-suit handler, saving FIVE_RUNS.
    /// </summary>
    public void OnClickToggleFourSuit(bool isOn)
    {
        if (isOn == false)
        {
            return;
        }
        toggleOneSuit.interactable = true;
        toggleTwoSuit.interactable = true;
        toggleFourSuit.interactable = false;
        if (mDontTriggerToggleFourSuit == false)
        {
            Prefs.Instance.SetInt(Prefs.KEY_GAME_MODE, (int)GameMode.FIVE_RUNS);
            Prefs.Instance.Save();
        }
    }
}
