using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The daily challenge calendar: the days of the current month, won days showing the token, days
/// after today locked. The player picks a day and plays that day's deal.
/// </summary>
public class DialogDailyChallengeController : DialogController {

    [SerializeField]
    private Text textMonth;
    [SerializeField]
    private Transform dayContainer;
    /// <summary>
    /// An inactive day cell, copied once for every day of the month.
    /// </summary>
    [SerializeField]
    private DayItem dayItemTemplate;
    /// <summary>
    /// The month's counted wins (the result dialog's valid_win_token) against the chests at 3, 5 and 7.
    /// </summary>
    [SerializeField]
    private Text textWonDays;
    [SerializeField]
    private Image progressFill;
    [SerializeField]
    private ProgressBar progressBar;
    /// <summary>
    /// The open look of the chests at 3, 5 and 7, shown once the result dialog has set their flag.
    /// </summary>
    [SerializeField]
    private GameObject[] chestsOpen;

    [HideInInspector]
    public Game game;

    /// <summary>
    /// Set when no game is running behind the calendar (a challenge was just won or left): closing
    /// without playing then starts a normal game.
    /// </summary>
    [HideInInspector]
    public bool backToStartNewGame;

    private List<DayItem> mDayItems = new List<DayItem>();
    private DayItem mSelectedItem;
    private DateTime mToday;
    private int mAwardDay;
    private int mAward;
    private bool mPlayStarted;
    private bool mLeaving;

    /// <summary>
    /// Called right after the dialog is shown for the challenge just won; an award of 1 (a win
    /// that counts) plays the day's turn-to-token animation.
    /// </summary>
    public void AwardOnStart(int year, int month, int day, int award) {
        DateTime now = DateTime.Now;
        if (year == now.Year && month == now.Month) {
            this.mAwardDay = day;
            this.mAward = award;
        }
    }

    protected override void Start() {
        this.mToday = DateTime.Now.Date;
        // DialogGameController's red dot stays until this date is today.
        Prefs.Instance.SetString(Prefs.KEY_CHALLENGE_ENTRY_TIME_LAST,
            string.Format("{0}-{1:D2}-{2:D2}", mToday.Year, mToday.Month, mToday.Day));
        Prefs.Instance.Save();

        this.textMonth.text = mToday.ToString("MMMM yyyy", CultureInfo.InvariantCulture).ToUpper();
        int days = DateTime.DaysInMonth(mToday.Year, mToday.Month);
        int won = 0;
        for (int day = 1; day <= days; ++day) {
            DayItem item = Instantiate(dayItemTemplate, dayContainer);
            item.name = "Day" + day;
            item.gameObject.SetActive(true);
            item.day = day;
            if (day > mToday.Day) {
                item.state = DayItem.State.UNAVAILABLE;
            } else if (DailyChallengeRecords.Instance.HasRecord(mToday.Year, mToday.Month, day)) {
                item.state = DayItem.State.ACHIEVED;
                ++won;
            } else {
                item.state = DayItem.State.AVAILABLE;
            }
            item.GetComponentInChildren<Button>().onClick.AddListener(() => Select(item));
            mDayItems.Add(item);
        }

        // A month with no won day yet starts the tokens and the chests over.
        string[] chestTags = new string[] { "daily_chest_3", "daily_chest_5", "daily_chest_7" };
        if (won == 0) {
            Prefs.Instance.SetInt("valid_win_token", 0);
            foreach (string tag in chestTags) {
                Prefs.Instance.SetInt(tag, 0);
            }
            Prefs.Instance.Save();
        }
        int tokens = Prefs.Instance.GetInt("valid_win_token");
        this.textWonDays.text = tokens + "/7";
        this.progressFill.fillAmount = tokens / 7f;
        this.progressBar.ForceUpdateHeadPosition();
        for (int i = 0; i < chestTags.Length; ++i) {
            this.chestsOpen[i].SetActive(Prefs.Instance.GetInt(chestTags[i]) == 1);
        }

        DayItem awarded = mAwardDay > 0 && mAward == 1 ? mDayItems[mAwardDay - 1] : null;
        if (awarded != null) {
            // The win is already recorded; the day turns to the token, then shows it.
            awarded.state = DayItem.State.AVAILABLE;
        }
        Select(mDayItems[(mAwardDay > 0 ? mAwardDay : mToday.Day) - 1]);
        if (awarded != null) {
            awarded.onLastFrameOfTurnToAchievedAnim = (DayItem dayItem) => {
                dayItem.state = DayItem.State.ACHIEVED;
                dayItem.selected = true;
            };
            awarded.TurnToAchieved();
        }

        base.Start();
    }

    private void Select(DayItem item) {
        if (mSelectedItem != null) {
            mSelectedItem.selected = false;
        }
        mSelectedItem = item;
        item.selected = true;
    }

    /// <summary>
    /// Plays the selected day's deal and closes the calendar.
    /// </summary>
    public void OnClickPlay() {
        this.mPlayStarted = true;
        game.StartDailyChallengeGame(mToday.Year, mToday.Month, mSelectedItem.day);
        Dismiss();
    }

    protected override void AnimateDismiss() {
        if (!mLeaving) {
            mLeaving = true;
            if (backToStartNewGame && !mPlayStarted) {
                StartNormalGame();
            }
        }
        base.AnimateDismiss();
    }

    /// <summary>
    /// A new game in the saved run mode, as the result dialog starts one.
    /// </summary>
    private void StartNormalGame() {
        int mode = Prefs.Instance.GetInt(Prefs.KEY_GAME_MODE);
        if (mode == (int)GameMode.ONE_RUN) {
            game.StartNewGame(GameMode.ONE_RUN);
        } else if (mode == (int)GameMode.THREE_RUNS) {
            game.StartNewGame(GameMode.THREE_RUNS);
        } else {
            game.StartNewGame(GameMode.FIVE_RUNS);
        }
    }
}
