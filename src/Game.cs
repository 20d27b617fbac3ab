/*
 * Runs one solitaire session as a Unity MonoBehaviour singleton: it deals games, turns GameView
 * events into score, move, timer and sound updates, and opens the dialogs for hints, magic sticks,
 * refills, dead ends and results. A game begins through StartNewGame, StartDailyChallengeGame or
 * RestartGame. Each of these clears the view, resets the magic-stick counters, loads data into
 * gameView and calls ChangeState(RunningPreparing). The first move event then switches to
 * RunningPlaying, which starts the clock. Clearing the board leads through OnGameFinished to
 * RunningEnd, the celebration and the result dialog. Mode, preset counters, best scores and win
 * counts persist in Prefs, and most actions also send stats through AppUtils.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class Game : MonoBehaviour {
    /// <summary>
    /// Lifecycle of one game: Empty until the first deal, RunningPreparing after a deal with the
    /// clock stopped at zero, RunningPlaying from the first move, and RunningEnd once the board is
    /// cleared. ChangeState attaches the timer and stat side effects to each entry.
    /// </summary>
    public enum State {
        Empty,
        RunningPreparing,
        RunningPlaying,
        RunningEnd
    }
    /// <summary>
    /// Normal games read and write the persisted game mode and the preset counters. DailyChallenge
    /// games are dealt from a date and leave the mode pref alone when replayed.
    /// </summary>
    public enum Mode {
        Normal,
        DailyChallenge,
    }
    public Game.State currentState { get; set; }

    public ScoringMethod scoringMethod { get; set; }

    public const int designedWidthPixels = 1080;

    public const int designedHeightPixels = 1920;

    /// <summary>
    /// The EliminateCard reward tiers read this streak. This class only ever resets it to 0, on
    /// undo and draw clicks.
    /// </summary>
    public int continuousCount = 0;
    
    [SerializeField] private Text timeText;
    
    [SerializeField] private Text scoreText;
    
    [SerializeField] private Text moveCountText;
    
    [SerializeField] private Button buttonAutoCollect;
    
    [SerializeField] private Button buttonMagicStick;
    
    [SerializeField] private Button buttonMagicStickLeft;
    
    [SerializeField] private Button buttonSkipCelebrate;

    [SerializeField] private BottomMenuBarController menuBarBottom;
    
    [SerializeField] private SoundManager soundManager;
    
    [SerializeField] private Image redDot;

    [SerializeField] private GameObject wingBox;
    
    public Button buttonDraw;
    
    /// <summary>
    /// Each elimination reward is pushed here so UndoEliminate can pop and subtract exactly the
    /// amount that was added, whatever streak tier applied at the time.
    /// </summary>
    public Stack<int> eliminateReward = new Stack<int>();
    
    public int moveCount { get; set; }

    /// <summary>
    /// Forwards to the Timer, so reads and writes hit the same clock that drives the time label,
    /// the wing box trigger and SummarizeScore.
    /// </summary>
    public float elapsedTime {
        get { return mTimer.elapsedTime; }
        set { mTimer.elapsedTime = value; }
    }
    
    /// <summary>
    /// Running score shown on the label. SummarizeScore adds a time and move bonus on top of it
    /// when a game is won.
    /// </summary>
    public int score = 0;

    /// <summary>
    /// Deal of the current game. RestartGame reloads the same cards from it, and the stats read its
    /// preset index or game number from it.
    /// </summary>
    public BasicGameData mLastInitGameData;
    
    private Timer mTimer = new Timer();
    
    public GameView gameView;

    private static Game sInstance;

    private ActionRun mActionButtonSkipCelebrate;

    /// <summary>
    /// The last ten dealt games, oldest first. CreateWinnableGame compares against them to avoid
    /// repeating a recent deal.
    /// </summary>
    private List<BasicGameData> historyGameData = new List<BasicGameData> ();  
    /// <summary>
    /// Increments on each foundation sound, so successive collects cycle through ten numbered
    /// clips. The start methods reset it for each new game.
    /// </summary>
    public int mIndexAudioCollect = 0;
    
    private bool mIsNewBest = false;

    /// <summary>
    /// Theme item won at the end of a game. It is shown and cleared at the next DealCardEnd, so the
    /// award dialog appears over the fresh board.
    /// </summary>
    private ThemeBean _redeemBean = null;
    public int magicStickCount {
        get;set;
    }
    /// <summary>
    /// Video offer still available this game: 1 normally, 0 when ads are evaded, and
    /// GainMagicStick(false) lowers it. Dialogs and buttons treat any value above 0 as an offer.
    /// </summary>
    private int magicStickVideo = 1;
    private bool mHasUsedMagicStick = false;
    /// <summary>
    /// UseMagicStick sets this to 1, so the end of the first magic move triggers one more automatic
    /// magic move.
    /// </summary>
    private int pendingMagicStickCount = 0;
    
    /// <summary>
    /// Starting offsets of the wing box, restored before each fly-across.
    /// </summary>
    private Vector2 mInitOffsetWingBox;
    private Vector2 mInitOffsetMinWingBox;

    public static Game GetInstance() {
        return sInstance;
    }
    
    public Mode mode;
    
    public int year = 0;
    public int month = 0;
    public int day = 0;
    private void LoadAllConfigs() {
        CardDistributionSelector.Load();
    }

    /// <summary>
    /// Only the first instance asks the host for version info, loads configs and becomes sInstance.
    /// Every instance still wires its view, timer, buttons and prefs listener. The result dialog
    /// prefab is loaded once here and reused by ShowGameResultDialog.
    /// </summary>
    private void Awake() {
        if (sInstance == null) {
            AppUtils.SendHostMessage(GameConstants.MSG_REQUEST_NEW_VERSION_CONFIG, 0, 0);
            ResourceController.GetInstance();
            LoadAllConfigs();
            sInstance = this;
        }
        
        // The camera is fitted before anything is shown, so the designed width is on screen
        // whatever the device aspect ratio.
        AdjustMainCameraToFit();

        gameView.handleEventDelegate = OnGameViewEvent;
        mTimer.onSecChanged = OnSecChanged;

        buttonAutoCollect.gameObject.SetActive(false);
        buttonSkipCelebrate.gameObject.SetActive(false);

        // The initial wing box offsets are captured so each ShowWingBox can restart the fly-across
        // from the same place.
        mInitOffsetWingBox = wingBox.GetComponent<RectTransform>().offsetMax;
        mInitOffsetMinWingBox = wingBox.GetComponent<RectTransform>().offsetMin;
        
        // These resets run before currentState is set, so the labels show zero moves, 00:00 and a
        // zero score from the first frame.
        this.ResetMoveCount();
        this.ResetTimer();
        this.ResetScore();
        this.currentState = State.Empty;
        
        this.prefabDialogGameResult = DialogManager.Instance.LoadDialog("DialogGameResult");
        
        Prefs.Instance.AddOnValueChangeListener("auto_hint", this.OnAutoHintChange);
    }

    /// <summary>
    /// Removes the prefs listener added in Awake and the Activity listener that DealCardEnd may
    /// have added, so neither calls into a destroyed object.
    /// </summary>
    void OnDestroy() {
        Prefs.Instance.RemoveOnValueChangeListener("auto_hint", this.OnAutoHintChange);
        Activity.onReadyEvent -= this.OnActivityReady;
    }

    /// <summary>
    /// OnGameDeadEnd sets this flag, and each finished game clears it.
    /// </summary>
    bool isLastGameDead = false;    
    
    private void LaunchFinish()
    {
        ShowLaunchInterstitialAndStartGame();
    }

    private GameObject prefabDialogGameResult;
    
    private DateTime? lastLoginTime = null;
    /// <summary>
    /// Runs the daily reward check and the launch interstitial, then starts a new game in the
    /// persisted mode. Any stored value other than ONE_RUN or THREE_RUNS falls back to FIVE_RUNS.
    /// </summary>
    private void ShowLaunchInterstitialAndStartGame() {
        this.AwardForDailyLogin();
        AdManager.GetInstance().TryShowLaunchInterstitial();
        if (Prefs.Instance.GetInt(Prefs.KEY_GAME_MODE) == (int)GameMode.ONE_RUN) {
            this.StartNewGame(GameMode.ONE_RUN);
        } else if (Prefs.Instance.GetInt(Prefs.KEY_GAME_MODE) == (int)GameMode.THREE_RUNS) {
            this.StartNewGame(GameMode.THREE_RUNS);
        } else {
            this.StartNewGame(GameMode.FIVE_RUNS);
        }
        AppUtils.Upload101("solitaire_game_open", string.Empty, "5", StatCode.GetTab(this.mode), true);
    }

    /// <summary>
    /// Relies on lastLoginTime as read in Start. With no stored login, or a login on another
    /// calendar day, the daily reward dialog opens.
    /// </summary>
    private void AwardForDailyLogin() {
        if (!lastLoginTime.HasValue || !DateTimeUtils.IsSameDate(lastLoginTime.Value, DateTime.Now)) {
            GameObject prefabDaily = DialogManager.Instance.LoadDialog("DialogDailyReward");
            DialogManager.Instance.ShowDialog(prefabDaily);
        }
    }

    /// <summary>
    /// Yields one frame after the first-frame banner event before telling the host that launch has
    /// finished. It then reads the previous login time, where a stored -1 gives null, and at once
    /// overwrites it with the current time. lastLoginTime therefore keeps the previous session's
    /// value for AwardForDailyLogin.
    /// </summary>
    IEnumerator Start() {
        BannerManager.GetInstance().InjectEvent(BannerManager.SourceEvent.StartFirstFrame);
        yield return null;
        AppUtils.TellAndroidLaunchFinish();
        lastLoginTime =
            Prefs.Instance.GetInt ("log_t") != -1 ?
            DateTimeUtils.TimestampToDateTime (Prefs.Instance.GetInt ("log_t"))
            : (DateTime?) null;
        Prefs.Instance.SetInt ("log_t", DateTimeUtils.DateTimeToTimestamp (DateTime.Now));
        Prefs.Instance.Save ();
    }

    bool activityReadyListenerAdded = false;
    bool hasShowedActivityDialog = false;
    /// <summary>
    /// Shows the activity summary at most once per session, and never while a game is being played.
    /// The flag stops later DealCardEnd events from reopening it.
    /// </summary>
    private void OnActivityReady() {
        if (Activity.isInValidTime && !hasShowedActivityDialog && currentState != Game.State.RunningPlaying) {
            GameObject dialog = Activity.LoadSummaryAsset();
            DialogManager.Instance.ShowDialog(dialog);
            hasShowedActivityDialog = true;
        }
    }

    /// <summary>
    /// Game data is loaded before the extra data. The callers then call gameView.StartGame with the
    /// run mode.
    /// </summary>
    public void LoadGame(IBasicGameData gameData, GameView.ExtraData extraData) {
        gameView.LoadGameData(gameData);
        gameView.LoadGameExtraData(extraData);
    }

    /// <summary>
    /// Turning auto hint on starts the hint countdown, and turning it off cancels any pending hint.
    /// </summary>
    private void OnAutoHintChange(string key) {
        if (Prefs.Instance.GetBool (key)) {
            gameView.CountDownAutoHint ();
        } else {
            gameView.CancelAutoHint ();
        }
    }

    /// <summary>
    /// The Timer advances only through this per-frame delta. OnSecChanged, set in Awake, is its
    /// callback for second changes.
    /// </summary>
    void Update() {
        mTimer.InjectTimeDelta(Time.deltaTime);
    }
    
    // Game Data Initialization

    private float lastStartGameTime;
    /// <summary>
    /// Reseeds Unity's shared random generator with the current Unix second, so two calls in the
    /// same second return the same number, and later Random calls continue from that seed. Range
    /// with int bounds excludes the maximum, so the result lies between 1 and int.MaxValue - 1.
    /// </summary>
    private int GetRandomGameNum() {
        int unixTimestamp = (int)(System.DateTime.UtcNow.Subtract (new DateTime (1970, 1, 1))).TotalSeconds;
        UnityEngine.Random.InitState(unixTimestamp);
        return UnityEngine.Random.Range(1, int.MaxValue);
    }

    /// <summary>
    /// Keeps at most ten entries. When ten are stored, the oldest is removed before the new one is
    /// appended.
    /// </summary>
    private void PushHistoryGame (BasicGameData gameData) {
        if (this.historyGameData.Count == 10) {
            this.historyGameData.RemoveAt(0);
        }
        this.historyGameData.Add(gameData);
    }

    /// <summary>
    /// Picks random distributions until the dealt game equals none in historyGameData, then returns
    /// it. Each candidate is dealt as ONE_RUN before the comparison, so equality is tested on dealt
    /// games.
    /// </summary>
    private BasicGameData CreateWinnableGame (int maxDrawCount) {
        BasicGameData gameData = null;
        int capacity = CardDistributionSelector.GetCapacity ();
        while (true) {
            int indexDistribution = UnityEngine.Random.Range(0, capacity);
            gameData = new NumberedBasicGameData (maxDrawCount, CardDistributionSelector.GetGameNumber (indexDistribution));
            gameData.DealCards (GameMode.ONE_RUN);
            for (int i = 0; i < historyGameData.Count; i++) {
                BasicGameData data = historyGameData [i];
                if (gameData.Equals(data)) {
                    gameData = null;
                    break;
                }
            }
            if (gameData == null) {
                continue;
            }
            if (gameData != null) {
                break;
            }
        }
        return gameData;
    }

    /// <summary>
    /// The first three games of each mode use preset deals, counted by a persisted counter per
    /// mode. After that, a numbered deal from GetRandomGameNum is used. Preset indices are offset
    /// by 0, 3 and 6, so ONE_RUN uses presets 0 to 2, THREE_RUNS 3 to 5 and FIVE_RUNS 6 to 8.
    /// Example: three_runs_game_count 1 gives preset 4 and raises the counter to 2; at 3 numbered
    /// games take over.
    /// </summary>
    private BasicGameData GenerateGameData(GameMode gm) {
        BasicGameData gameData = null;
        int drawCount = Prefs.Instance.GetInt("draw_mode");
        if (gm == GameMode.ONE_RUN) {
            if (Prefs.Instance.GetInt("one_run_game_count") < 3) {
                gameData = new PresetTableauCardsGameData(drawCount,Prefs.Instance.GetInt("one_run_game_count"));
                Prefs.Instance.SetInt("one_run_game_count",Prefs.Instance.GetInt("one_run_game_count") + 1);
            }
        } else if (gm == GameMode.THREE_RUNS) {
            if (Prefs.Instance.GetInt("three_runs_game_count") < 3) {
                gameData = new PresetTableauCardsGameData(drawCount,Prefs.Instance.GetInt("three_runs_game_count") + 3);
                Prefs.Instance.SetInt("three_runs_game_count",Prefs.Instance.GetInt("three_runs_game_count") + 1);
            }
        } else if (gm == GameMode.FIVE_RUNS) {
            if (Prefs.Instance.GetInt("five_runs_game_count") < 3) {
                gameData = new PresetTableauCardsGameData(drawCount,Prefs.Instance.GetInt("five_runs_game_count") + 6);
                Prefs.Instance.SetInt("five_runs_game_count",Prefs.Instance.GetInt("five_runs_game_count") + 1);
            }
        }

        if (gameData == null) {
            gameData = new NumberedBasicGameData(drawCount, this.GetRandomGameNum());
        }
        // Both kinds of data are dealt with the requested mode. Save persists any counter
        // increment made above.
        gameData.DealCards(gm);
        Prefs.Instance.Save();
        return gameData;
    }

    /// <summary>
    /// The stored date is the year plus zero-padded month and day, so it changes once per local
    /// calendar day. On the first new game of a day, the prompt is hidden, shown after 10 s for 6
    /// s, then hidden again. Later games that day keep it hidden. The date is rewritten on every
    /// call.
    /// </summary>
    private void PromptDailyChallengeIfNeeded() {
        string lastDay = Prefs.Instance.GetString ("start_game_time_last");

        DateTime now = DateTime.Now;
        string today = $"{now.Year}-{now.Month:D2}-{now.Day:D2}";

        if (lastDay != today) {
            this.menuBarBottom.imgDailyChallengePrompt.gameObject.SetActive(false);
            ActionRunSequence arseq = new ActionRunSequence (
                this,
                new ActionRunWait (this, 10.0f), // wait for 10s
                new ActionRunCallFunc (this, delegate {
                    this.menuBarBottom.imgDailyChallengePrompt.gameObject.SetActive (true); // prompt 6s
                }),
                new ActionRunWait (this, 6.0f),
                new ActionRunCallFunc (this, delegate {
                    this.menuBarBottom.imgDailyChallengePrompt.gameObject.SetActive (false);
                })
            );
            arseq.Run ();
            AppUtils.Upload101WithEntrance ("solitaire_bubbles_show", string.Empty, string.Empty);
        } else {
            this.menuBarBottom.imgDailyChallengePrompt.gameObject.SetActive (false);
        }

        Prefs.Instance.SetString("start_game_time_last", today);
        Prefs.Instance.Save();
    }

    /// <summary>
    /// Reports the seconds since the previous game start. The first report measures from app
    /// launch, because lastStartGameTime begins at 0.
    /// </summary>
    private void UploadGameTime() {
        float time = Time.realtimeSinceStartup;
        AppUtils.Upload101WithTab("new_game_time", (time - this.lastStartGameTime).ToString(), 0);
        this.lastStartGameTime = time;
    }

    /// <summary>
    /// Deals the challenge for the given date. Odd days use THREE_RUNS with draw mode 3 and even
    /// days use FIVE_RUNS with draw mode 5; for example, day 15 gives three runs. Unlike
    /// StartNewGame, it keeps the current scoringMethod, skips the daily prompt and returns null,
    /// so callers that check the result skip their follow-up stat.
    /// </summary>
    public StartGameReturn StartDailyChallengeGame(int year, int month, int day) {
        // The time report and interstitial run only when a game was already dealt, not for the
        // very first deal.
        if (this.currentState != State.Empty) {
            this.UploadGameTime();
            AdManager.GetInstance().ShowAdOutOfIntervalIfCan(AdManager.AdEntry.FullScreenEnterGame, AdManager.interstitialInterval);
        }
        this.year = year;
        this.month = month;
        this.day = day;
        // Leaving a game mid-play is reported as a failure. The report is tagged with the
        // abandoned game's mode, because this.mode is only updated at the end.
        if (this.currentState == State.RunningPlaying) {
            AppUtils.Upload101WithTab("solitaire_game_fail", string.Empty, StatCode.GetTab(this.mode));
        }

        this.gameView.Clear();

        magicStickCount = 1;
        this.mHasUsedMagicStick = false;
        // Each new game grants one free stick and one video offer, or no video offer when ads are
        // evaded.
        this.magicStickVideo = AdManager.GetInstance().IsAdEvaded() ? 0 : 1;
        
        this.mIndexAudioCollect = 0;

        GameView.ExtraData extraData = new GameView.ExtraData()
        {
            deckTraverseCount = 0,
            deckTraverseLimit = -1,
        };

        // The distribution comes from the date, so a given day always deals the same cards.
        BasicGameData gameData = new NumberedBasicGameData(1,CardDistributionSelector.GetDistributionValue(new DateTime(year,month,day)));
        if (day % 2 != 0)
        {
            gameData.DealCards(GameMode.THREE_RUNS);
            extraData.drawCountMode = 3;
        }
        else
        {
            gameData.DealCards(GameMode.FIVE_RUNS);
            extraData.drawCountMode = 5;
        }

        this.mLastInitGameData = gameData;
        // drawMode is overwritten with the draw count mode. RestartGame compares it against the
        // GameMode values to choose the replay mode.
        this.mLastInitGameData.drawMode = extraData.drawCountMode;

        PushHistoryGame(mLastInitGameData);
        this.LoadGame(gameData, extraData);

        // daily_challenge_mode records 1 for the odd-day variant and 2 for the even-day variant.
        if (day % 2 != 0) {
            Prefs.Instance.SetInt("daily_challenge_mode", 1);
            Prefs.Instance.Save();
            AppUtils.Upload101("solitaire_game_open", string.Empty, "6", 5, true);
            this.gameView.StartGame(GameMode.THREE_RUNS);
        } else {
            Prefs.Instance.SetInt("daily_challenge_mode", 2);
            Prefs.Instance.Save();
            AppUtils.Upload101("solitaire_game_open", string.Empty, "6", 4, true);
            this.gameView.StartGame(GameMode.FIVE_RUNS);
        }

        // ChangeState zeroes the clock and the move count before the score is reset and the mode
        // is switched.
        this.ChangeState(State.RunningPreparing);

        this.ResetScore(0);
        
        this.mode = Mode.DailyChallenge;
        AppUtils.UACTrackEvent("solitaire_daily_enter");
        return null;
    }

    /// <summary>
    /// Starts a fresh deal in the given mode. It takes the scoring method from prefs and a preset
    /// or numbered deal from GenerateGameData, records the deal in history, and loads it with a
    /// deck pass limit. Returns the scoring method and draw count in use.
    /// </summary>
    public StartGameReturn StartNewGame(GameMode gm) {
        
        this.PromptDailyChallengeIfNeeded();
        if (this.currentState != State.Empty) {
            this.UploadGameTime();
            AdManager.GetInstance().ShowAdOutOfIntervalIfCan(AdManager.AdEntry.FullScreenEnterGame, AdManager.interstitialInterval);
        }
        
        ScoringMethod scoringMethod = Prefs.Instance.GetScoringMethod ();
        int initialScore = 0;
        if (this.currentState == State.RunningPlaying) {
            AppUtils.Upload101WithTab("solitaire_game_fail", string.Empty, StatCode.GetTab(this.mode));
        }
        
        this.gameView.Clear();

        this.scoringMethod = scoringMethod;
        
        magicStickCount = 1;
        this.mHasUsedMagicStick = false;
        this.magicStickVideo = AdManager.GetInstance().IsAdEvaded() ? 0 : 1;

        this.mIndexAudioCollect = 0;

        this.mLastInitGameData = this.GenerateGameData(gm);
        // drawMode holds the persisted game-mode value. RestartGame reads it back to restart in
        // the same mode and to restore the pref.
        this.mLastInitGameData.drawMode = Prefs.Instance.GetInt(Prefs.KEY_GAME_MODE);
        PushHistoryGame(mLastInitGameData);

        // STANDARD scoring uses a limit of -1. Other methods allow 3 passes when drawing three and
        // 1 otherwise; for example, VEGAS with drawCount 3 gives 3.
        GameView.ExtraData extraData = new GameView.ExtraData { 
            deckTraverseCount = 0, 
            deckTraverseLimit = (this.scoringMethod == ScoringMethod.STANDARD) ? -1 : ((this.mLastInitGameData.drawCount == 3) ? 3 : 1)
        };

        this.LoadGame(mLastInitGameData, extraData);
        this.gameView.StartGame(gm);
        this.ChangeState(State.RunningPreparing);

        this.ResetScore(initialScore);

        this.mode = Mode.Normal;

        return new StartGameReturn(scoringMethod, mLastInitGameData.drawCount);
    }

    /// <summary>
    /// Replays mLastInitGameData with fresh counters. The time report and the interstitial run in
    /// every state, but the replay only happens once a game has been dealt; in State.Empty the
    /// method returns null. The replayed deal is not pushed into history again.
    /// </summary>
    public StartGameReturn RestartGame() {

        this.UploadGameTime();

        AdManager.GetInstance().ShowAdOutOfIntervalIfCan(AdManager.AdEntry.FullScreenEnterGame, AdManager.interstitialInterval);
        if (this.currentState == State.RunningPreparing || this.currentState == State.RunningPlaying || this.currentState == State.RunningEnd) {
            ScoringMethod scoringMethod = Prefs.Instance.GetScoringMethod ();
            int initialScore = 0;
            if (this.currentState == State.RunningPlaying) {
                AppUtils.Upload101WithTab("solitaire_game_fail", string.Empty, StatCode.GetTab(this.mode));
            }

            this.gameView.Clear();

            this.scoringMethod = scoringMethod;
            
            magicStickCount = 1;
            this.mHasUsedMagicStick = false;
            this.magicStickVideo = AdManager.GetInstance().IsAdEvaded() ? 0 : 1;
            
            this.mIndexAudioCollect = 0;
            
            GameView.ExtraData extraData = new GameView.ExtraData { 
                deckTraverseCount = 0, 
                deckTraverseLimit = (scoringMethod == ScoringMethod.STANDARD) ? -1 : ((this.mLastInitGameData.drawCount == 3) ? 3 : 1)
            };
            this.LoadGame(this.mLastInitGameData, extraData);

            // A Normal replay writes the mode back to KEY_GAME_MODE, so later new games use it
            // too. A daily replay leaves the pref alone. Both map any value other than ONE_RUN or
            // THREE_RUNS to FIVE_RUNS.
            if (this.mode == Mode.Normal) {
                if (this.mLastInitGameData.drawMode == (int)GameMode.ONE_RUN) {
                    Prefs.Instance.SetInt(Prefs.KEY_GAME_MODE, (int)GameMode.ONE_RUN);
                    this.gameView.StartGame(GameMode.ONE_RUN);
                } else if (this.mLastInitGameData.drawMode == (int)GameMode.THREE_RUNS) {
                    Prefs.Instance.SetInt(Prefs.KEY_GAME_MODE, (int)GameMode.THREE_RUNS);
                    this.gameView.StartGame(GameMode.THREE_RUNS);
                } else {
                    Prefs.Instance.SetInt(Prefs.KEY_GAME_MODE, (int)GameMode.FIVE_RUNS);
                    this.gameView.StartGame(GameMode.FIVE_RUNS);
                }
            } else {
                if (this.mLastInitGameData.drawMode == (int)GameMode.ONE_RUN) {
                    this.gameView.StartGame(GameMode.ONE_RUN);
                } else if (this.mLastInitGameData.drawMode == (int)GameMode.THREE_RUNS) {
                    this.gameView.StartGame(GameMode.THREE_RUNS);
                } else {
                    this.gameView.StartGame(GameMode.FIVE_RUNS);
                }
            }


            this.ChangeState(State.RunningPreparing);

            this.ResetScore(initialScore);

            // The replay stat is sent after the state change and carries the current mode.
            AppUtils.Upload101WithTab("solitaire_game_replay", string.Empty, StatCode.GetTab(this.mode));

            return new StartGameReturn(scoringMethod, mLastInitGameData.drawCount);
        }
        return null;
    }

    #region Listeners of Buttons
    /// <summary>
    /// Undo is ignored while a wild-card choice is pending. After cancelling animations, it runs
    /// only during play, with no animation left and the view in Running. It then resets the streak,
    /// hides auto collect and restarts the hint countdown before undoing.
    /// </summary>
    public void OnClickButtonUndo() {
        if (this.gameView.isWaitingUseWildCard) {
            return;
        }

        this.gameView.CancelAnim();

        if (this.currentState == State.RunningPlaying && !this.gameView.isRunningAnimate) {
            if (this.gameView.currentState == GameView.State.Running) {
                this.continuousCount = 0;
                if (this.buttonAutoCollect.gameObject.activeSelf) {
                    buttonAutoCollect.gameObject.SetActive(false);
                }
                this.gameView.CancelAutoHint();
                this.gameView.CountDownAutoHint();
                this.gameView.UndoOperation();
                soundManager.PlayAudio(1,"concat&draw");
                AppUtils.Upload101WithTab("solitaire_undo", string.Empty, StatCode.GetTab(this.mode));
                AppUtils.Upload101WithTab("solitaire_bottom_click", string.Empty,4);
                AppUtils.UACTrackEvent(GameConstants.UAC_EVENT_ITEM_USE, GameConstants.UAC_EVENT_ITEM_USE_COUNT);
            }
        }
    }

    /// <summary>
    /// A draw resets the streak before the view handles the deck tap. Animations are cancelled
    /// first, and one that is still running blocks the draw.
    /// </summary>
    public void OnClickButtonDraw() {
        if (this.gameView.isWaitingUseWildCard) {
            return;
        }
        
        this.gameView.CancelAnim();
        
        if(gameView.isRunningAnimate)
            return;
        
        this.continuousCount = 0;
        this.gameView.OnDeck0Clicked();
    }

    /// <summary>
    /// Opens the refill offer only while preparing or playing, with the view idle and
    /// can_use_refill set. A first-game user gets the usable variant with a count of 1, and
    /// everyone else gets the video variant with 0.
    /// </summary>
    public void OnClickButtonRefill () {
        if (this.gameView.isWaitingUseWildCard) {
            return;
        }
        
        this.gameView.CancelAnim();
        
        if (this.currentState == State.RunningPreparing || this.currentState == State.RunningPlaying) {
            if (this.gameView.currentState == GameView.State.Running && !this.gameView.isRunningAnimate && Prefs.Instance.GetBool("can_use_refill")) {
                GameObject prefab = DialogManager.Instance.LoadDialog("DialogUseRefill");
                DialogUseRefillController dialog = DialogManager.Instance.ShowDialog(prefab) as DialogUseRefillController;
                dialog.game = this;
                if (Prefs.Instance.GetBool("new_user_first_game")) {
                    dialog.type = DialogUseRefillController.Type.UserClickUsable;
                    dialog.stickCount = 1;
                } else {
                    dialog.type = DialogUseRefillController.Type.UserClickVideoUsable;
                    dialog.stickCount = 0;
                }

                AppUtils.Upload101WithTab("solitaire_Refill_click", string.Empty, StatCode.GetTab(this.mode));
            }
        }
    }

    /// <summary>
    /// Called from the refill dialog. It does nothing while an animation runs.
    /// </summary>
    public void UseRefill () {
        if (this.gameView.isRunningAnimate) {
            return;
        }
        AppUtils.Upload101WithTab("solitaire_Refill_use", string.Empty, StatCode.GetTab(this.mode));
        this.gameView.UseRefill();
    }

    /// <summary>
    /// When moves remain, a hint is given unless a hint animation is already playing, and the
    /// countdown restarts. At a dead end, the player is offered, in this order of preference: a
    /// magic stick (free if one is left, else by video), a refill if can_use_refill is set, or a
    /// dialog to start a new game or replay. The hint and bottom-click stats are sent in either
    /// branch.
    /// </summary>
    public void OnClickButtonHint() {
        print("hinting");
        if (this.gameView.isWaitingUseWildCard) {
            return;
        }
        
        this.gameView.CancelAnim();
        
        if(gameView.isRunningAnimate) {
            return;
        }

        if (gameView.currentState == GameView.State.DealingCards) {
            return;
        }

        if (this.currentState == State.RunningPreparing || this.currentState == State.RunningPlaying) {
            if (this.gameView.currentState == GameView.State.Running) {
                if (this.gameView.isDeadEnd) { // Game is over
                    print("hint dead end");
                    if (this.magicStickCount > 0 || magicStickVideo > 0) {  // Tell him the way to get a magic stick
                        GameObject prefab = DialogManager.Instance.LoadDialog("DialogUseMagic");
                        DialogUseMagicController dialog = DialogManager.Instance.ShowDialog(prefab) as DialogUseMagicController;
                        dialog.game = this;
                        if (this.magicStickCount > 0) {
                            dialog.type = DialogUseMagicController.Type.HintUseMagicStick;
                        } else {
                            dialog.type = DialogUseMagicController.Type.HintWatchVideoAndUseMagicStick;
                        }
                        dialog.stickCount = this.magicStickCount;
                    } else if (Prefs.Instance.GetBool("can_use_refill")) {
                        GameObject dialogUseRefill = DialogManager.Instance.LoadDialog("DialogUseRefill");
                        DialogUseRefillController dialogUseRefillController = DialogManager.Instance.ShowDialog(dialogUseRefill) as DialogUseRefillController;
                        dialogUseRefillController.game = this;
                        // Type and count follow the same first-game flag: first-game users get
                        // DeadHintWatchVideo with 1, and others get HintWatchVideoAndUseRefill
                        // with 0.
                        if (Prefs.Instance.GetBool("new_user_first_game")) {
                            dialogUseRefillController.type = DialogUseRefillController.Type.DeadHintWatchVideo;
                        } else {
                            dialogUseRefillController.type = DialogUseRefillController.Type.HintWatchVideoAndUseRefill;
                        }
                        dialogUseRefillController.stickCount = Prefs.Instance.GetBool("new_user_first_game") ? 1 : 0;
                    } else {
                        if (this.mode == Mode.Normal) {
                            // NEW GAME starts a game in the persisted mode, falling back to
                            // FIVE_RUNS, and REPLAY calls RestartGame. Each sends the open stat
                            // only when the start returned data.
                            DialogTwoButtonsController.Show ("NO USEFUL MOVE DETECTED.", "NEW GAME", DialogTwoButtonsController.ButtonColor.GREEN, "REPLAY", DialogTwoButtonsController.ButtonColor.YELLOW, delegate(DialogController dialog) {
                                if(Prefs.Instance.GetInt(Prefs.KEY_GAME_MODE)==(int)GameMode.ONE_RUN) {
                                    StartGameReturn info = this.StartNewGame (GameMode.ONE_RUN);
                                    if (info != null) {
                                        AppUtils.Upload101("solitaire_game_open", string.Empty, "2", StatCode.GetTab(this.mode), true);
                                    }
                                } else if(Prefs.Instance.GetInt(Prefs.KEY_GAME_MODE)==(int)GameMode.THREE_RUNS) {
                                    StartGameReturn info = this.StartNewGame (GameMode.THREE_RUNS);
                                    if (info != null) {
                                        AppUtils.Upload101("solitaire_game_open", string.Empty, "2", StatCode.GetTab(this.mode), true);
                                    }
                                } else {
                                    StartGameReturn info = this.StartNewGame (GameMode.FIVE_RUNS);
                                    if (info != null) {
                                        AppUtils.Upload101("solitaire_game_open", string.Empty, "2", StatCode.GetTab(this.mode), true);
                                    }
                                }
                            }, delegate(DialogController dialog) {
                                StartGameReturn info = this.RestartGame ();
                                if (info != null) {
                                    AppUtils.Upload101("solitaire_game_open", string.Empty, "2", StatCode.GetTab(this.mode),true);
                                }
                            });

                            // Preset games report a round number relative to their mode, using
                            // bases 0, 3 and 6 that mirror the offsets in GenerateGameData.
                            // Example: stored mode 3 and preset index 4 give round 4 + 1 - 3 = 2.
                            if (this.mLastInitGameData is PresetTableauCardsGameData) {
                                int gameModeProgress = Prefs.Instance.GetInt(Prefs.KEY_GAME_MODE);

                                int baseNumber = 0;

                                if (gameModeProgress == 1) {
                                    baseNumber = 0;
                                } else if (gameModeProgress == 3) {
                                    baseNumber = 3;
                                } else {
                                    baseNumber = 6;
                                }

                                string roundNumberStr = (((this.mLastInitGameData as PresetTableauCardsGameData).presetIndex + 1) - baseNumber).ToString();
                                AppUtils.Upload101("solitaire_newplayer_round", gameModeProgress.ToString(), roundNumberStr, StatCode.TAB_LOSE_PRESET_GAME, true);
                                print("newplayer lose2");
                            } else {
                                print("not newplayer lose2");
                            }



                        } else {
                            // Outside Normal mode, only replay or cancel are offered, and cancel
                            // has no callback.
                            DialogTwoButtonsController.Show ("NO USEFUL MOVE DETECTED.", "REPLAY", DialogTwoButtonsController.ButtonColor.YELLOW, "CANCEL", DialogTwoButtonsController.ButtonColor.GREEN, delegate(DialogController dialog) {
                                StartGameReturn info = this.RestartGame ();
                                if (info != null) {
                                    AppUtils.Upload101("solitaire_game_open", string.Empty, "2", StatCode.GetTab(this.mode),true);
                                }
                            }, null);
                        }
                    }
                } else {
                    if(!gameView.isRunningHintAnimate) {
                        this.gameView.CancelAutoHint();
                        this.gameView.GiveHint(null);
                        this.gameView.CountDownAutoHint();
                        soundManager.PlayAudio(1,"concat&draw");
                        AppUtils.UACTrackEvent(GameConstants.UAC_EVENT_ITEM_USE, GameConstants.UAC_EVENT_ITEM_USE_COUNT);
                    }
                }
                
                AppUtils.Upload101WithTab("solitaire_hint", string.Empty, StatCode.GetTab(this.mode));
                AppUtils.Upload101WithTab("solitaire_bottom_click", string.Empty,3);
            }
        }
    }

    /// <summary>
    /// Spends a stick only when the view finds a move for it. Otherwise the draw hint animates and
    /// the count stays the same. Setting pendingMagicStickCount to 1 makes
    /// ConcatCardUsingMagicStickEnd try one more automatic move, so one stick can yield up to two
    /// moves.
    /// </summary>
    public void UseMagicStick() {
        this.gameView.CancelAutoHint();
        CardPosition? srcPos;
        CardPosition? dstPos;
        if (this.gameView.FindMagicStickOperation(out srcPos, out dstPos)) {
            this.pendingMagicStickCount = 1;
            this.mHasUsedMagicStick = true;
            this.magicStickCount -= 1;
            this.gameView.UseMagicStick(srcPos.Value, dstPos.Value);
            soundManager.PlayAudio(3,"magic_stick");
            AppUtils.Upload101WithTab("solitaire_WildCard_use", string.Empty, StatCode.GetTab(this.mode));

            this.UpdateButtonMagicStickState();
        } else {
            this.gameView.AnimateHintDraw(null, null);
        }
    }

    /// <summary>
    /// Alternative use of a stick: instead of moving a card, it shows the flickering mask and sets
    /// mCanEliminateAnyCard, which canEliminateAnyCard exposes. It still spends one stick and
    /// refreshes the buttons.
    /// </summary>
    public void UseMagicStick2() {
        AppUtils.Upload101WithTab("solitaire_WildCard_use", string.Empty, StatCode.GetTab(this.mode));
        this.gameView.ShowMaskAndFlicker();
        mCanEliminateAnyCard = true;
        this.magicStickCount -= 1;
        this.UpdateButtonMagicStickState();
    }

    /// <summary>
    /// Opens the magic dialog while preparing or playing, with the view idle, as long as a stick or
    /// a video offer remains. The type tells the dialog which of the two is available.
    /// </summary>
    public void OnClickButtonMagicStick() {
        if (this.gameView.isWaitingUseWildCard) {
            return;
        }

        this.gameView.CancelAnim();

        if (this.currentState == State.RunningPreparing || this.currentState == State.RunningPlaying) {
            if (this.gameView.currentState == GameView.State.Running && this.gameView.isRunningAnimate == false) {
                if (this.magicStickCount > 0 || this.magicStickVideo > 0) {
                    GameObject prefab = DialogManager.Instance.LoadDialog("DialogUseMagic");
                    DialogUseMagicController dialog = DialogManager.Instance.ShowDialog(prefab) as DialogUseMagicController;
                    dialog.game = this;
                    dialog.type = this.magicStickCount > 0 ? DialogUseMagicController.Type.UserClickUsable : DialogUseMagicController.Type.UserClickVideoUsable;
                    dialog.stickCount = this.magicStickCount;
                    AppUtils.Upload101WithTab("solitaire_WildCard_click", string.Empty, StatCode.GetTab(this.mode));
                }
            }
        }

    }
    
    public void OnClickButtonAutoCollect() {
    }

    #endregion

    #region Internal callbacks for GameView

    /// <summary>
    /// Central handler for GameView events. The first concat, reveal, draw or magic move turns
    /// RunningPreparing into RunningPlaying and so starts the clock. Events that end a move add a
    /// move and subtract 1 point, and the undo events reverse them. A move onto a collectable
    /// position collects it for 100 points.
    /// </summary>
    private void OnGameViewEvent(GameView.EventType eventType, object data) {

        switch (eventType) {
        case GameView.EventType.DragCardWillBegin:
            this.gameView.CancelAutoHint();
            break;
            
        case GameView.EventType.DragCardEnded:
            this.gameView.CountDownAutoHint();
            break;
            
        case GameView.EventType.DealCardBegin:
            break;
            
        // After each deal, any theme award from the previous win is shown. The activity dialog is
        // then shown, or its listener is registered, at most once. A deal with no possible moves
        // goes straight to the dead-end flow.
        case GameView.EventType.DealCardEnd: {
            if (this._redeemBean != null) {

                GameObject prefabAward = DialogManager.Instance.LoadDialog("DialogAwardItem");
                DialogAwardItemController dialog = DialogManager.Instance.ShowDialog(prefabAward) as DialogAwardItemController;
                dialog.bean = this._redeemBean;
                dialog.isForceUse = _redeemBean.type == ThemeConfigType.MainTheme;
                _redeemBean = null;
                dialog.game = this;
                
                Notification.Publisher.Instance.Publish("unseen_backdrop_change", null);

            }
                
            if (Activity.isReady) {
                OnActivityReady();
            }
            else if (!activityReadyListenerAdded) {
                Activity.onReadyEvent += this.OnActivityReady;
                activityReadyListenerAdded = true;
            }
            BannerManager.GetInstance().InjectEvent(BannerManager.SourceEvent.StartNewGame);
            if (this.gameView.isDeadEnd) {
                OnGameDeadEnd();
            }
        } break;
            
        case GameView.EventType.ConcatCardAndRevealBegin:
            if (this.currentState == State.RunningPreparing) {
                this.ChangeState(State.RunningPlaying);
            }
            break;
            
        case GameView.EventType.ConcatCardAndRevealStartReveal:
            if (((MoveData)data).toPosition.containerType == ContainerType.FOUNDATION) {
                if (gameView.currentState != GameView.State.AutoCollecting) {
                    // Foundation moves cycle through ten collect clips, and the clip is skipped
                    // during auto collecting. Example: mIndexAudioCollect 9 plays
                    // score_collect_10, then 10 wraps to score_collect_1.
                    soundManager.PlayAudio(4, "score_collect_" + ((mIndexAudioCollect++) % 10 + 1));
                }
            } else {
                soundManager.PlayAudio(1,"concat&draw");
            }
            break;
            
        case GameView.EventType.ConcatCardBegin: {
            if (this.currentState == State.RunningPreparing) {
                this.ChangeState(State.RunningPlaying);
            }
        } break;
            
        // The sound plays only in RunningPlaying, but the move, score and collect bookkeeping
        // below runs in any state.
        case GameView.EventType.ConcatCardEnd:
            if (this.currentState == State.RunningPlaying) {
                if (((MoveData)data).toPosition.containerType == ContainerType.FOUNDATION) {
                    if (gameView.currentState != GameView.State.AutoCollecting) {
                        soundManager.PlayAudio(4, "score_collect_" + ((mIndexAudioCollect++) % 10 + 1));
                    }
                } else {
                    soundManager.PlayAudio(1,"concat&draw");
                }
            }
            this.UpdateMoveCount(1);
            this.UpdateScore(-1);
            if (this.gameView.isDeadEnd) {
                OnGameDeadEnd();
            }
            // A collect triggered here adds 100. UndoCollect takes those 100 back separately from
            // the move point that UndoConcatCard restores.
            if (gameView.Collectable(((MoveData)data).toPosition)) {
                print("collectable");
                gameView.CollectingCards(((MoveData)data).toPosition);
                UpdateScore(100);
            } else {
                print("not collectable");
            }
            break;
            
        case GameView.EventType.ConcatCardAndRevealEnd:
            this.UpdateMoveCount(1);
            this.UpdateScore(-1);
            if (this.gameView.isDeadEnd) {
                OnGameDeadEnd();
            }
            if (gameView.Collectable(((MoveData)data).toPosition)) {
                print("collectable");
                gameView.CollectingCards(((MoveData)data).toPosition);
                UpdateScore(100);
            } else {
                print("not collectable");
            }
            break;
            
        case GameView.EventType.ConcatCardUsingMagicStickBegin:
            if (this.currentState == State.RunningPreparing) {
                this.ChangeState(State.RunningPlaying);
            }
            break;
            
        // Ending a magic move adds a move, subtracts 1 point and plays a collect clip. If moves
        // remain and a second move is pending, the pending count drops to 0 and another magic move
        // starts; otherwise the hint countdown restarts. CollectAfterChange runs only when no
        // second move was started, so it happens once at the end of the chain.
        case GameView.EventType.ConcatCardUsingMagicStickEnd: {
            bool usedMagicStickSecondTime = false;
            this.UpdateMoveCount(1);
            this.UpdateScore(-1);
            soundManager.PlayAudio(4, "score_collect_" + ((mIndexAudioCollect++) % 10 + 1));
            if (this.gameView.isDeadEnd) {
                OnGameDeadEnd();
            } else {
                if (this.pendingMagicStickCount > 0) {
                    this.pendingMagicStickCount -= 1;
                    this.gameView.CancelAutoHint();
                    CardPosition? pos1;
                    CardPosition? pos2;
                    if (this.gameView.FindMagicStickOperation(out pos1, out pos2)) {
                        usedMagicStickSecondTime = true;
                        this.gameView.UseMagicStick(pos1.Value, pos2.Value);
                        soundManager.PlayAudio(3,"magic_stick");
                    }
                } else {
                    this.gameView.CountDownAutoHint();
                }
            }
            if (!usedMagicStickSecondTime) {
                gameView.CollectAfterChange();
            }
        } break;
            
        case GameView.EventType.UndoConcatCard: {
            this.UpdateMoveCount(-1);
            this.UpdateScore(1);
        } break;
            
        case GameView.EventType.DrawCardBegin:
            if (this.currentState == State.RunningPreparing) {
                this.ChangeState(State.RunningPlaying);
            }
            soundManager.PlayAudio(1,"concat&draw");
            break;
            
        case GameView.EventType.DrawCardEnd:
            this.UpdateMoveCount(1);
            break;
            
        case GameView.EventType.UndoDrawCard:
            this.UpdateMoveCount(-1);
            break;
            
        // Moving cards back to the left takes a move off the count.
        case GameView.EventType.DrawToLeft:
            this.UpdateMoveCount(-1);
            break;
            
        // The skip button appears with fully transparent text. After a 5 s wait, the text alpha is
        // set to 0.5, and then a pair of alpha changes toward 1.0 and 0.5 repeats with a count of
        // -1. The sequence is stored so that skipping or CelebrateEnd can stop it.
        case GameView.EventType.CelebrateBegin: {

            Text skipCelebrateText = this.buttonSkipCelebrate.transform.Find("Text").GetComponent<Text>();
            UITextAlphaAccessor alphaAccessor = new UITextAlphaAccessor(skipCelebrateText);
            alphaAccessor.alpha = 0f;
            this.buttonSkipCelebrate.gameObject.SetActive(true);

            ActionRun action1 = new ActionRunWait(this.buttonSkipCelebrate, 5f);
            ActionRunCallFunc action2 = new ActionRunCallFunc(this.buttonSkipCelebrate, delegate {
                alphaAccessor.alpha = 0.5f;
            });
            ActionRun action3 = new ActionRunAlphaChangeTo(this.buttonSkipCelebrate, alphaAccessor, 1.0f, 0.5f);
            ActionRun action4 = new ActionRunAlphaChangeTo(this.buttonSkipCelebrate, alphaAccessor, 0.5f, 0.5f);
            ActionRun action5 = new ActionRunRepeat(this.buttonSkipCelebrate, new ActionRunSequence(this.buttonSkipCelebrate, new ActionRun[] { action3, action4 }), -1);

            this.mActionButtonSkipCelebrate = new ActionRunSequence(this.buttonSkipCelebrate, new ActionRun[] { action1, action2, action5 });
            this.mActionButtonSkipCelebrate.Run();
            
        } break;
            
        // A non-null skip action means the celebration UI is still up. Whichever comes first,
        // CelebrateEnd or the skip click, clears it, so the result dialog opens only once.
        case GameView.EventType.CelebrateEnd:
            if (this.mActionButtonSkipCelebrate != null) {
                this.gameView.CleanCelebrate();
                this.HideButtonSkipCelebrate();
                this.ShowGameResultDialog();
            }
            break;
            
        // Collect checks only isFinished, whereas EliminateCard also checks that the game is not
        // already in RunningEnd before finishing.
        case GameView.EventType.Collect:
            if (this.gameView.isFinished) {
                this.OnGameFinished();
            }
            break;
            
        case GameView.EventType.UndoCollect: {
            this.UpdateScore(-100);
        } break;
            
        // Each elimination adds a move and a reward based on the streak: continuousCount 0 to 2
        // gives 50, 3 to 5 gives 100, 6 to 9 gives 150, and 10 or more gives 200. Any int passed
        // as data is added on top. Example: streak 4 with data 20 gives 120. The total is pushed
        // so that UndoEliminate can subtract it.
        case GameView.EventType.EliminateCard: {
            this.UpdateMoveCount(1);
            int score = 0;
            if (this.continuousCount >= 3 && this.continuousCount <= 5) {
                score = 100;
            } else if (this.continuousCount > 5 && this.continuousCount < 10) {
                score = 150;
            } else if (this.continuousCount >= 10) {
                score = 200;
            } else {
                score = 50;
            }
            if (data != null) {
                score += (int)data;
            }
    
            UpdateScore(score);

            this.eliminateReward.Push(score);
            
            if (this.currentState != State.RunningEnd && this.gameView.isFinished) {
                this.OnGameFinished();
            }

        } break;
            
        // Pops the most recent elimination reward and subtracts it. If the stack is empty here,
        // Stack.Peek throws InvalidOperationException.
        case GameView.EventType.UndoEliminate: {
            UpdateMoveCount(-1);
            int lastReward = eliminateReward.Peek();
            eliminateReward.Pop();
            lastReward = -lastReward;
            UpdateScore(lastReward);
        } break;

        }
    }
    #endregion

    /// <summary>
    /// Coroutine that finishes the game 3.6 s after it is started.
    /// </summary>
    private IEnumerator m_wait() {
        yield return new WaitForSeconds(3.6f);
        this.OnGameFinished();
    }

    /// <summary>
    /// Runs the side effects of the target state first and stores the state last. Entering
    /// RunningPreparing zeroes and stops the clock, clears the move count and refreshes the magic
    /// buttons. RunningPlaying starts the clock. RunningEnd hides auto collect, stops one sound
    /// channel, stops the clock and sends the win stats. It includes the game number only for
    /// numbered deals won without a magic stick.
    /// </summary>
    private void ChangeState(Game.State nextState) {
        switch (nextState) {
        case State.RunningPreparing:
            this.ResetTimer();
            this.StopTimer();
            this.ResetMoveCount();
            this.UpdateButtonMagicStickState();
            break;
            
        case State.RunningPlaying:
            this.StartTimer();
            AppUtils.Upload101WithTab("solitaire_game_begin", string.Empty, StatCode.GetTab(this.mode));
            break;
            
        case State.RunningEnd:
            buttonAutoCollect.gameObject.SetActive(false);
            soundManager.StopAudio(6);

            this.StopTimer();

            AppUtils.Upload101WithTab("solitaire_game_win", this.SummarizeScore().ToString(), StatCode.GetTab(this.mode));
            AppUtils.Upload101WithTab("solitaire_win_time", Mathf.FloorToInt(this.mTimer.elapsedTime).ToString(), StatCode.GetTab(this.mode));
            AppUtils.Upload101WithTab("solitaire_win_move", this.moveCount.ToString(), StatCode.GetTab(this.mode));
            if (!this.mHasUsedMagicStick) {
                    if (this.mLastInitGameData is NumberedBasicGameData) {
                        AppUtils.Upload101WithTab("solitaire_win_cards", ((NumberedBasicGameData) this.mLastInitGameData).gameNumber.ToString(), StatCode.GetTab(this.mode));
                    }
            }
            break;
        }
        this.currentState = nextState;
    }

    /// <summary>
    /// Ends the celebration in the view, stops and drops the pulsing action, and hides the button.
    /// mActionButtonSkipCelebrate must be non-null, which both callers check first.
    /// </summary>
    public void HideButtonSkipCelebrate() {
        this.gameView.SkipCelebrate();
        this.mActionButtonSkipCelebrate.Stop();
        this.mActionButtonSkipCelebrate = null;
        this.buttonSkipCelebrate.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fills the reused result dialog with the final moves, whole seconds, the new-best flag set by
    /// OnGameFinished and the summarized score.
    /// </summary>
    public void ShowGameResultDialog() {
        DialogGameResultController dialog = DialogManager.Instance.ShowDialog(this.prefabDialogGameResult) as DialogGameResultController;
        dialog.move = this.moveCount;
        dialog.timeSecs = Mathf.FloorToInt(mTimer.elapsedTime);
        dialog.isNewBestScore = this.mIsNewBest;
        dialog.score = this.SummarizeScore();
        dialog.scoringMethod = this.scoringMethod;
        dialog.game = this;
    }

    /// <summary>
    /// The final score is summarized before ChangeState stops the clock and sends the win stats,
    /// and auto hint is switched off in prefs. A Normal win updates the best score, win count,
    /// Vegas cumulative total and any theme award. A daily win updates the best score and win
    /// count, and always counts an award as a backdrop.
    /// </summary>
    private void OnGameFinished() {
        isLastGameDead = false;
        int summarizedScore = this.SummarizeScore();

        this.ChangeState(State.RunningEnd);
        BannerManager.GetInstance().InjectEvent(BannerManager.SourceEvent.GameWinBegin);
        this.gameView.ShowCelebrateAnim();
        
        Prefs.Instance.SetBool ("auto_hint", false);
        Prefs.Instance.Save();
        
        switch (this.mode) {
        case Mode.Normal:
            {
                this.mIsNewBest = DialogGameResultController.IsNewBest(this.scoringMethod, summarizedScore);
                Prefs.Instance.SetInt("win_count", Prefs.Instance.GetInt("win_count") + 1);
                if (this.mIsNewBest) {
                    Prefs.Instance.SetInt(Prefs.GetBestScoreKey(this.scoringMethod), summarizedScore);
                }
                // The cumulative Vegas total stores the raw running score, not the summarized one.
                if (scoringMethod == ScoringMethod.VEGAS_CUMULATIVE) {
                    Prefs.Instance.SetInt("vegas_cumulative_score", score);
                }
                
                // award ThemeBean
                WinnableThemeConfig.WinnableItem[] awardThemeBeans = ThemeLocalConfigReader.GetItemsReachWinCount();
                // Only the first item that reached its win count is awarded per win. Its bean
                // waits in _redeemBean for the next DealCardEnd, and the item is marked as owned
                // in prefs.
                if (awardThemeBeans.Length > 0) {
                    this._redeemBean = ThemeParser.GetBean(awardThemeBeans[0].id);
                    if (this._redeemBean.type == ThemeConfigType.Backdrop) {
                        Prefs.Instance.SetInt ("unseen_new_backdrop_count", Prefs.Instance.GetInt ("unseen_new_backdrop_count")+1);
                        AppUtils.Upload101 ("solitaire_background_unlock", string.Empty, "2", awardThemeBeans[0].tab, true);
                    }
                    else if (this._redeemBean.type == ThemeConfigType.MainTheme) {
                        Prefs.Instance.SetInt ("unseen_new_theme_count", Prefs.Instance.GetInt ("unseen_new_theme_count")+1);
                        AppUtils.Upload101 ("solitaire_theme_unlock", string.Empty, "2", awardThemeBeans[0].tab, true);
                    }
                    OwnedItems.GetInstance().SetOwnedCount(awardThemeBeans[0].id,1);
                    OwnedItems.GetInstance().OutputToPrefs();
                }
                if (this.mLastInitGameData is PresetTableauCardsGameData) {
                    int gameModeProgress = Prefs.Instance.GetInt(Prefs.KEY_GAME_MODE);

                    int baseNumber = 0;

                    if (gameModeProgress == 1) {
                        baseNumber = 0;
                    } else if (gameModeProgress == 3) {
                        baseNumber = 3;
                    } else {
                        baseNumber = 6;
                    }

                    string roundNumberStr = (((this.mLastInitGameData as PresetTableauCardsGameData).presetIndex + 1) - baseNumber).ToString();
                    AppUtils.Upload101("solitaire_newplayer_round", gameModeProgress.ToString(), roundNumberStr, StatCode.TAB_WIN_PRESET_GAME, true);
                }

                Prefs.Instance.Save();
                AppUtils.UACTrackEvent(GameConstants.UAC_EVENT_WIN, GameConstants.UAC_EVENT_WIN_COUNT);
            }
            break;
            
        case Mode.DailyChallenge:
            {
                this.mIsNewBest = DialogGameResultController.IsNewBest(this.scoringMethod, summarizedScore);
                if (this.mIsNewBest) {
                    Prefs.Instance.SetInt(Prefs.GetBestScoreKey(this.scoringMethod), summarizedScore);
                }
                Prefs.Instance.SetInt("win_count", Prefs.Instance.GetInt("win_count") + 1);
                WinnableThemeConfig.WinnableItem[] awardThemeBeans = ThemeLocalConfigReader.GetItemsReachWinCount();
                if (awardThemeBeans.Length > 0) {

                    this._redeemBean = ThemeParser.GetBean(awardThemeBeans[0].id);
                    // Daily awards always raise the unseen backdrop count and send the backdrop
                    // stat, whatever the item's type.
                    Prefs.Instance.SetInt ("unseen_new_backdrop_count", Prefs.Instance.GetInt ("unseen_new_backdrop_count")+1);
                    OwnedItems.GetInstance().SetOwnedCount(awardThemeBeans[0].id,1);
                    OwnedItems.GetInstance().OutputToPrefs();
                    AppUtils.Upload101 ("solitaire_background_unlock", string.Empty, "2", awardThemeBeans[0].tab, true);
                }
                Prefs.Instance.Save();
                AppUtils.UACTrackEvent(GameConstants.UAC_EVENT_WIN, GameConstants.UAC_EVENT_WIN_COUNT);
            }
            break;
        }
    }
    
    private void OnGameAutoSolvable() {
    }
    
    /// <summary>
    /// Marks the game as dead and offers a magic stick while a stick or a video offer remains.
    /// Otherwise it opens the new game or replay dialog, like OnClickButtonHint but without the
    /// refill offer, and preset games send their lose-round stat.
    /// </summary>
    public void OnGameDeadEnd() {
        isLastGameDead = true;
        if (this.magicStickCount > 0 || magicStickVideo > 0) {  // Tell him the way to get a magic stick
            GameObject prefab = DialogManager.Instance.LoadDialog("DialogUseMagic");
            DialogUseMagicController dialog = DialogManager.Instance.ShowDialog(prefab) as DialogUseMagicController;
            dialog.game = this;
            if (this.magicStickCount > 0) {
                dialog.type = DialogUseMagicController.Type.HintUseMagicStick;
            } else {
                dialog.type = DialogUseMagicController.Type.HintWatchVideoAndUseMagicStick;
            }
            dialog.stickCount = this.magicStickCount;
        } else {
            if (this.mode == Mode.Normal) {
                DialogTwoButtonsController.Show ("NO USEFUL MOVE DETECTED.", "NEW GAME", DialogTwoButtonsController.ButtonColor.GREEN, "REPLAY", DialogTwoButtonsController.ButtonColor.YELLOW,
                                                 delegate(DialogController dialog) {
                                                    if(Prefs.Instance.GetInt(Prefs.KEY_GAME_MODE)==(int)GameMode.ONE_RUN) {
                                                        StartGameReturn info = this.StartNewGame (GameMode.ONE_RUN);
                                                        if (info != null) {
                                                            AppUtils.Upload101("solitaire_game_open", string.Empty, "2", StatCode.GetTab(this.mode), true);
                                                        }
                                                    } else if(Prefs.Instance.GetInt(Prefs.KEY_GAME_MODE)==(int)GameMode.THREE_RUNS) {
                                                        StartGameReturn info = this.StartNewGame (GameMode.THREE_RUNS);
                                                        if (info != null) {
                                                            AppUtils.Upload101("solitaire_game_open", string.Empty, "2", StatCode.GetTab(this.mode), true);
                                                        }
                                                    } else {
                                                        StartGameReturn info = this.StartNewGame (GameMode.FIVE_RUNS);
                                                        if (info != null) {
                                                            AppUtils.Upload101("solitaire_game_open", string.Empty, "2", StatCode.GetTab(this.mode), true);
                                                        }
                                                    }
                                                 }, delegate(DialogController dialog) {
                    StartGameReturn info = this.RestartGame ();
                    if (info != null) {
                        AppUtils.Upload101("solitaire_game_open", string.Empty, "2", StatCode.GetTab(this.mode), true);
                    }
                });
            } else {
                DialogTwoButtonsController.Show ("NO USEFUL MOVE DETECTED.", "REPLAY", DialogTwoButtonsController.ButtonColor.YELLOW, "CANCEL", DialogTwoButtonsController.ButtonColor.GREEN,
                                                 delegate(DialogController dialog) {
                    StartGameReturn info = this.RestartGame ();
                    if (info != null) {
                        AppUtils.Upload101("solitaire_game_open", string.Empty, "2", StatCode.GetTab(this.mode), true);
                    }
                }, null);
            }
            if (this.mLastInitGameData is PresetTableauCardsGameData) {
                int gameModeProgress = Prefs.Instance.GetInt(Prefs.KEY_GAME_MODE);

                int baseNumber = 0;

                if (gameModeProgress == 1) {
                    baseNumber = 0;
                } else if (gameModeProgress == 3) {
                    baseNumber = 3;
                } else {
                    baseNumber = 6;
                }

                string roundNumberStr = (((this.mLastInitGameData as PresetTableauCardsGameData).presetIndex + 1) - baseNumber).ToString();
                AppUtils.Upload101("solitaire_newplayer_round", gameModeProgress.ToString(), roundNumberStr, StatCode.TAB_LOSE_PRESET_GAME, true);

                print("newplayer lose");
            }
        }
        print("dead end here");
    }

    /// <summary>
    /// Updates the clock label on each second change. When exactly 120 whole seconds have passed
    /// while the view is Running and ads are not evaded, it sends the wing box across the screen.
    /// </summary>
    private void OnSecChanged(Timer timer) {
        this.SetTimeText (Mathf.FloorToInt (timer.elapsedTime));
        if (gameView.currentState == GameView.State.Running
            && Mathf.FloorToInt(timer.elapsedTime) == 120 // when the game keeps on playing after 2 minutes
            && !AdManager.GetInstance().IsAdEvaded() // and gamer dont get the wings video offer
            ){
            ShowWingBox();
        }
    }

    /// <summary>
    /// Restores the stored offsets and plays the animation from time 0, so the fly-across always
    /// restarts from the same place.
    /// </summary>
    private void ShowWingBox() {
        wingBox.SetActive(true);
        wingBox.transform.Find("Button").gameObject.SetActive(true);
        RectTransform rt = wingBox.GetComponent<RectTransform>();
        rt.offsetMax = mInitOffsetWingBox;
        rt.offsetMin = mInitOffsetMinWingBox;
        wingBox.GetComponent<Animator>().Play("MoveAcrossScreen",-1,0);
    }
    
    public void OnClickDailyChallengePrompt() {
        GameObject prefab = DialogManager.Instance.LoadDialog ("DialogDailyChallenge");
        DialogDailyChallengeController dialog = DialogManager.Instance.ShowDialog (prefab) as DialogDailyChallengeController;
        dialog.game = this;
        AppUtils.Upload101WithEntrance ("solitaire_daily_enter", string.Empty, "2");

    }
    /// <summary>
    /// Pauses the wing box animation at speed 0 while the dialog is up, and resumes it once the
    /// dialog finishes dismissing. The box is hidden when the video finishes.
    /// </summary>
    public void OnClickButtonWingBox() {
        if(gameView.currentState == GameView.State.Running) {
            GameObject prefab = DialogManager.Instance.LoadDialog("DialogUseMagic");
            DialogUseMagicController dialog = DialogManager.Instance.ShowDialog(prefab) as DialogUseMagicController;
            dialog.game = this;
            dialog.stickCount = this.magicStickCount;
            dialog.type = DialogUseMagicController.Type.WingBoxWatchVideoAndGetMagicStick;
            dialog.onDialogEvent += delegate (DialogController sender, DialogController.EventType etype) {
                if (etype == DialogController.EventType.AnimateDismissFinish) {
                    wingBox.GetComponent<Animator>().speed = 1;
                }
            };
            dialog.onVideoFinished = delegate() {
                wingBox.SetActive(false);
            };
            wingBox.GetComponent<Animator>().speed = 0;
            AppUtils.Upload101WithEntrance ("solitaire_flybox_click", string.Empty, string.Empty);
        }
    }

    //GoldFinger
    private float firstClickTime; 
    private int clickCount = 0;
    /// <summary>
    /// Opens DialogGoldFinger after four clicks within 2 s of the first one, when allowGoldFinger
    /// is set. A click more than 2 s after the first resets the count to 0 without counting itself,
    /// and the next click starts a new window.
    /// </summary>
    public void OnClickButtonGoldFinger() {
        if (DialogGoldFingerController.allowGoldFinger) {
            if (clickCount == 0) {
                firstClickTime = Time.realtimeSinceStartup;
            }
            if ((Time.realtimeSinceStartup - firstClickTime) > 2) {
                clickCount = 0;
            } else {
                clickCount++;
            }
            if (clickCount == 4) {
                clickCount = 0;
                GameObject prefab = DialogManager.Instance.LoadDialog("DialogGoldFinger");
                DialogGoldFingerController dialog = DialogManager.Instance.ShowDialog(prefab) as DialogGoldFingerController;
                dialog.game = this;
            }
        }
    }

    /// <summary>
    /// Runs the dead-end flow directly, whatever the board state.
    /// </summary>
    public void OneKeyDeadend() {
        OnGameDeadEnd();
    }
    
    private bool mIsOneKeyWinCheating = false;
    public bool isOneKeyWinCheating {
        get {
            return mIsOneKeyWinCheating;
        }
    }
    /// <summary>
    /// Only raises the flag, which isOneKeyWinCheating exposes.
    /// </summary>
    public void OneKeyWin() {
        mIsOneKeyWinCheating = true;
    }

    public bool mCanEliminateAnyCard = false;
    public bool canEliminateAnyCard {
        get { return this.mCanEliminateAnyCard; }
    }
    
    /// <summary>
    /// An animated gain adds a stick and plays the shine on the button. The non-animated path adds
    /// no stick and instead spends a video offer. Either way, the buttons are refreshed.
    /// </summary>
    public void GainMagicStick(bool animated) {
        if (animated) {
            this.magicStickCount += 1;
            var imageNode = buttonMagicStick.transform.Find("Image");
            imageNode.gameObject.SetActive(true);
            imageNode.GetComponent<Animator>().Play("Shining",-1,0);
        } else {
            this.magicStickVideo -= 1;
        }
        this.UpdateButtonMagicStickState();
    }

    #region Logic about Timer
    /// <summary>
    /// The label is refreshed at once, so a reset shows 00:00 without waiting for a second to tick.
    /// </summary>
    private void ResetTimer(float secs = 0.0f) {
        this.mTimer.ResetTimer(secs);
        this.SetTimeText(Mathf.FloorToInt(this.mTimer.elapsedTime));
    }

    private void StartTimer() {
        this.mTimer.StartTimer();
        this.SetTimeText(Mathf.FloorToInt(this.mTimer.elapsedTime));
    }

    private void StopTimer() {
        this.mTimer.StopTimer();
    }

    /// <summary>
    /// Shows minutes and seconds, each padded to two digits: 125 s shows 02:05, and minutes above
    /// 99 print in full.
    /// </summary>
    private void SetTimeText(int secs) {
        this.timeText.text = string.Format("{0:D2}:{1:D2}", secs / 60, secs % 60);
    }

    #endregion

    #region Logic about MoveCount

    private void ResetMoveCount(int initCount = 0) {
        this.moveCount = initCount;
        this.SetMoveCountText(this.moveCount);
    }

    private void UpdateMoveCount(int delta) {
        this.moveCount += delta;
        this.SetMoveCountText(this.moveCount);
    }


    #endregion

    #region Logic about Score

    private void ResetScore(int initScore = 0) {
        this.score = initScore;
        this.SetScoreText(this.score);
    }

    /// <summary>
    /// delta may be negative and nothing clamps the result, so the score can drop below zero.
    /// </summary>
    public void UpdateScore(int delta) {
        this.score += delta;
        this.SetScoreText(this.score);
    }

    private void SetMoveCountText(int count) {
        this.moveCountText.text = string.Format("MOVE: {0}", count);
    }

    /// <summary>
    /// STANDARD shows the plain number, and other methods prefix a dollar sign; for example, VEGAS
    /// with score 25 shows SCORE: $25.
    /// </summary>
    private void SetScoreText(int score) {
        if (this.scoringMethod == ScoringMethod.STANDARD) {
            this.scoreText.text = string.Format("SCORE: {0}", score);
        } else {
            this.scoreText.text = string.Format("SCORE: ${0}", score);
        }
    }

    /// <summary>
    /// Adds a bonus of 4,000,000 / t² + 1,000,000 / moves, rounded, where t is the floored time
    /// with a minimum of 10 s. Example: 100 s and 50 moves give 400 + 20000 = 20400 on top of the
    /// score. Any time under 10 s counts as 10, which caps the time part at 40000.
    /// </summary>
    private int SummarizeScore() {
        float timeElapsed = Mathf.Max(Mathf.Floor(this.mTimer.elapsedTime), 10);
        return this.score + Mathf.RoundToInt(4000f * 1000f / timeElapsed / timeElapsed + 1000f * 1000f / this.moveCount);
    }

    #endregion

    #region Logic about MagicStick
    /// <summary>
    /// Both magic buttons stay usable while a free stick or a video offer remains.
    /// </summary>
    private void UpdateButtonMagicStickState() {
        bool isMagicStickEnabled = (this.magicStickCount > 0) || (magicStickVideo > 0);
        this.buttonMagicStick.interactable = isMagicStickEnabled;
        this.buttonMagicStickLeft.interactable = isMagicStickEnabled;
    }
    #endregion
    
    #region LogicForScoreAccountMethod
    
    /// <summary>
    /// STANDARD scores deck to foundation 150, tableau to foundation 100, deck to tableau 50, and
    /// any other source to tableau -100. Tableau to tableau earns 50 only when the concat count
    /// check passes. The Vegas methods give +5 onto the foundation and -5 off it. isReversed
    /// negates the delta, so an undo takes back the same amount.
    /// </summary>
    private void UpdateScoreOnMove(CardPosition fromPosition, CardPosition toPosition, bool isReversed) {
        switch (this.scoringMethod) {
        case ScoringMethod.STANDARD: {
            int scoreDelta = 0;
            
            if (toPosition.containerType == ContainerType.FOUNDATION) {
                if (fromPosition.containerType == ContainerType.DECK) {
                    scoreDelta = 150;
                } else if (fromPosition.containerType == ContainerType.TABLEAU) {
                    scoreDelta = 100;
                }
            } else if (toPosition.containerType == ContainerType.TABLEAU) {
                if (fromPosition.containerType == ContainerType.DECK) {
                    scoreDelta = 50;
                } else if (fromPosition.containerType == ContainerType.TABLEAU) {
                    // Forward moves test the card at toPosition for a concat count of 1, and
                    // reversed moves test the card at fromPosition for 0.
                    if (this.gameView.GetConcatCount(isReversed ? this.gameView[fromPosition].id : this.gameView[toPosition].id) == (isReversed ? 0 : 1)) {
                        scoreDelta = 50;
                    }
                } else {
                    scoreDelta = -100;
                }
            }
            this.UpdateScore(isReversed ? -scoreDelta : scoreDelta);
        } break;
            
        case ScoringMethod.VEGAS:
        case ScoringMethod.VEGAS_CUMULATIVE: {
            int scoreDelta = 0;
            
            if (fromPosition.containerType != ContainerType.FOUNDATION && toPosition.containerType == ContainerType.FOUNDATION) {
                scoreDelta = 5;
            } else if (fromPosition.containerType == ContainerType.FOUNDATION && toPosition.containerType != ContainerType.FOUNDATION) {
                scoreDelta = -5;
            }
            this.UpdateScore(isReversed ? -scoreDelta : scoreDelta);
        } break;
            
        }
            
    }

    /// <summary>
    /// Magic moves earn a tenth of the STANDARD foundation reward: 15 from the deck and 10 from the
    /// tableau. Under either Vegas method they earn a flat 5.
    /// </summary>
    private void UpdateScoreOnMagicStickMove(CardPosition fromPosition) {
        switch (this.scoringMethod) {
        case ScoringMethod.STANDARD: {
            int scoreDelta = 0;

            if (fromPosition.containerType == ContainerType.DECK) {
                scoreDelta = 15;
            } else if (fromPosition.containerType == ContainerType.TABLEAU) {
                scoreDelta = 10;
            }
            this.UpdateScore(scoreDelta);
        } break;
            
        case ScoringMethod.VEGAS:
        case ScoringMethod.VEGAS_CUMULATIVE: {
            int scoreDelta = 5;
            this.UpdateScore(scoreDelta);
        } break;
            
        }
            
    }
    
    #endregion


    /// <summary>
    /// Scoring method and draw count of a game just started. RestartGame returns null when nothing
    /// was dealt, and StartDailyChallengeGame always returns null.
    /// </summary>
    public class StartGameReturn {
        public ScoringMethod scoringMethod;

        public int drawCount;

        public StartGameReturn(ScoringMethod scoringMethod, int drawCount) {
            this.scoringMethod = scoringMethod;
            this.drawCount = drawCount;
        }
    }

    
    /// <summary>
    /// Opens the game menu and switches it to the daily layout while a challenge is running.
    /// </summary>
    public void OnClickButtonGame() {
        this.gameView.CancelAnim();

        bool isDailyChallengeLayout = (this.mode == Mode.DailyChallenge);

        GameObject prefab = DialogManager.Instance.LoadDialog("DialogGameMenu");
        DialogGameController dialog = DialogManager.Instance.ShowDialog(prefab) as DialogGameController;
        dialog.game = this;
        if (isDailyChallengeLayout) {
            dialog.ShowDailyChallengeLayout();
        }

        this.soundManager.PlayAudio(5,"btn_game&btn_settings");
        AppUtils.Upload101WithTab("solitaire_bottom_click", string.Empty,1);
    }

    /// <summary>
    /// Opening the theme picker marks new themes as seen: it zeroes the unseen theme counter and
    /// publishes unseen_theme_change.
    /// </summary>
    public void OnClickButtonThemes() {
        this.gameView.CancelAnim();

        GameObject prefab = DialogManager.Instance.LoadDialog("DialogPickTheme");
        var controller = DialogManager.Instance.ShowDialog(prefab) as DialogPickThemeController;
        controller.GetComponent<DialogPickThemeController>().game = this;
        
        this.soundManager.PlayAudio(5,"btn_game&btn_settings");
        AppUtils.Upload101WithTab("solitaire_bottom_click", string.Empty,2);
        Prefs.Instance.SetInt ("unseen_new_theme_count", 0);
        Prefs.Instance.Save();

        Notification.Publisher.Instance.Publish("unseen_theme_change", null);

    }
    
    /// <summary>
    /// Uses the same guard as CelebrateEnd, so a click after the celebration has already ended does
    /// nothing.
    /// </summary>
    public void OnClickButtonSkipCelebrate() {
        if (this.mActionButtonSkipCelebrate != null) {
            this.gameView.CleanCelebrate();
            this.HideButtonSkipCelebrate();
            this.ShowGameResultDialog();
        }
    }


    /// <summary>
    /// Changes the orthographic size so the designed 1080-pixel width fills the screen, then lowers
    /// the camera by the size change so its top edge stays in place. Example: an old size of 5
    /// gives 1920 / 5 / 2 = 192 pixels per unit. On a 1080×2340 screen the ratio is about 0.4615,
    /// so the new size is 1080 / 0.4615 / 192 / 2 ≈ 6.09, and the camera moves down about 1.09.
    /// </summary>
    private void AdjustMainCameraToFit() {
        float screenRatio = (float)Screen.width / (float)Screen.height;
        float oldOs = Camera.main.orthographicSize;
        float widthRatio = (float)designedHeightPixels / oldOs / 2f;
        Camera.main.orthographicSize = designedWidthPixels / screenRatio / widthRatio / 2f;
        float delta = Camera.main.orthographicSize - oldOs;
        Vector3 pos = Camera.main.transform.position;
        Camera.main.transform.position = new Vector3(pos.x, pos.y -delta, pos.z);
    }

    /// <summary>
    /// Handles the host's version reply. When the JSON version number is higher, it opens a text
    /// dialog that the back action cannot cancel; its right button sends the download message with
    /// the url. Otherwise it shows the current version name and number.
    /// </summary>
    private void HandleMessage(string msg) {
        Message message = Message.Obtain (msg);
        switch (message.what) {
        case GameConstants.NOTIFY_TO_UNITY_NEW_VERSION_RESPONSE_RECEIVED:
        {
            JSONNode msgObj = SimpleJSON.JSON.Parse(message.extra);
            // 检查是否有新版
            int thisVersionNumber = message.arg1;
            int newVersionNumber = msgObj["version_number"].AsInt;
            if (newVersionNumber > thisVersionNumber) {
                GameObject prefab = DialogManager.Instance.LoadDialog("DialogScrollText");
                DialogScrollTextController dialog = DialogManager.Instance.ShowDialog(prefab) as DialogScrollTextController;
                dialog.backCancelable = false;
                dialog.content = (string)msgObj["detail"];
                dialog.leftCallback = delegate {
                    dialog.Dismiss();
                };
                dialog.rightCallback = delegate {
                    AppUtils.SendHostMessage(GameConstants.MSG_GOTO_DOWNLOAD, 0, 0, (string)msgObj["url"]);
                    dialog.Dismiss();
                };
            } else {
                GameObject prefab = DialogManager.Instance.LoadDialog("DialogNoUpdate");
                DialogOneButtonController dialog = DialogManager.Instance.ShowDialog(prefab) as DialogOneButtonController;
                string versionName = (string)msgObj["version_name"];
                dialog.content = string.Format("THIS IS THE LATEST VERSION.\nv{0}({1})", versionName, msgObj["version_number"].AsInt);
            }
        } break;
        }
            
    }

    /// <summary>
    /// Shows the same no-move dialog as OnGameDeadEnd, without offering a magic stick or sending
    /// the preset round stat.
    /// </summary>
    public void DeadEndHelper() {
        if (this.mode == Mode.Normal) {
            DialogTwoButtonsController.Show ("NO USEFUL MOVE DETECTED.", "NEW GAME", DialogTwoButtonsController.ButtonColor.GREEN, "REPLAY", DialogTwoButtonsController.ButtonColor.YELLOW,
                                             delegate(DialogController dialog) {
                                                 if(Prefs.Instance.GetInt(Prefs.KEY_GAME_MODE)==(int)GameMode.ONE_RUN) {
                                                     StartGameReturn info = this.StartNewGame (GameMode.ONE_RUN);
                                                     if (info != null) {
                                                         AppUtils.Upload101("solitaire_game_open", string.Empty, "2", StatCode.GetTab(this.mode), true);
                                                     }
                                                 } else if(Prefs.Instance.GetInt(Prefs.KEY_GAME_MODE)==(int)GameMode.THREE_RUNS) {
                                                     StartGameReturn info = this.StartNewGame (GameMode.THREE_RUNS);
                                                     if (info != null) {
                                                         AppUtils.Upload101("solitaire_game_open", string.Empty, "2", StatCode.GetTab(this.mode), true);
                                                     }
                                                 } else {
                                                     StartGameReturn info = this.StartNewGame (GameMode.FIVE_RUNS);
                                                     if (info != null) {
                                                         AppUtils.Upload101("solitaire_game_open", string.Empty, "2", StatCode.GetTab(this.mode), true);
                                                     }
                                                 }
                                             }, delegate(DialogController dialog) {
                StartGameReturn info = this.RestartGame ();
                if (info != null) {
                    AppUtils.Upload101("solitaire_game_open", string.Empty, "2", StatCode.GetTab(this.mode), true);
                }
            });
        } else {
            DialogTwoButtonsController.Show ("NO USEFUL MOVE DETECTED.", "REPLAY", DialogTwoButtonsController.ButtonColor.YELLOW, "CANCEL", DialogTwoButtonsController.ButtonColor.GREEN,
                                             delegate(DialogController dialog) {
                StartGameReturn info = this.RestartGame ();
                if (info != null) {
                    AppUtils.Upload101("solitaire_game_open", string.Empty, "2", StatCode.GetTab(this.mode), true);
                }
            }, null);
        }
        

    }
}
