/*
 * Holds the event names, tab numbers and entrance codes passed to the statistics upload calls,
 * plus three GetTab lookups that turn game state into a tab number. Tab and entrance values repeat
 * across groups, so a number only has meaning together with its event name: 1 is both
 * TAB_PAY_REMOVE_ADS and TAB_POINTS_PAY_COINS_2500, and "1" opens several entrance groups. The
 * GetTab overloads read the game mode, scoring and draw count, a theme category, or a saved
 * preference, and return 0 when no case matches.
 */
using UnityEngine;

public class StatCode {
    /// <summary>
    /// Each name is sent as the operation code string, so editing a value changes what is recorded
    /// under that event from then on.
    /// </summary>
    public const string OPEN_GAME = "solitaire_game_open";
    public const string START_GAME = "solitaire_game_begin";
    public const string WIN_GAME_SCORE = "solitaire_game_win";
    public const string FAIL_GAME = "solitaire_game_fail";
    public const string CLICK_WILD_CARD = "solitaire_WildCard_click";
    public const string CLICK_REFILL = "solitaire_Refill_click";
    public const string USE_REFILL = "solitaire_Refill_use";
    public const string TOGGLE_SOUND_EFFECT = "solitaire_soundeffect";
    public const string TOGGLE_AUTO_HINT = "solitaire_autohint";
    public const string USE_WILD_CARD = "solitaire_WildCard_use";
    public const string WIN_GAME_TIME = "solitaire_win_time";
    public const string WIN_GAME_MOVE = "solitaire_win_move";
    public const string WIN_GAME_NO_MAGIC = "solitaire_win_cards";
    public const string HINT = "solitaire_hint";
    public const string UNDO = "solitaire_undo";
    public const string REPLAY = "solitaire_game_replay";
    public const string CLICK_PAY = "solitaire_pay_click";
    public const string BUY_PAY = "solitaire_pay_buy";
    public const string POINT_CLICK_SUCCEED = "solitaire_point_enter";
    public const string POINT_CLICK_FAIL = "solitaire_point_fail";
    public const string POINT_BUY = "solitaire_point_buy";
    public const string POINT_SHOW = "solitaire_point_show";
    public const string COINS_SHOW = "solitaire_coin";
    public const string REWARDED_VIDEO_READY = "solitaire_video_ready";
    public const string REWARDED_VIDEO_SHOW = "solitaire_video_start";
    public const string BACKDROP_UNLOCK = "solitaire_background_unlock";
    public const string BACKDROP_USE = "solitaire_background_use";
    public const string BACKDROP_REFRESH = "solitaire_theme_refresh";
    public const string CARDBACK_UNLOCK = "solitaire_cardback_unlock";
    public const string CARDBACK_USE = "solitaire_cardback_use";
    public const string CARDFACE_UNLOCK = "solitaire_cardface_unlock";
    public const string CARDFACE_USE = "solitaire_cardface_use";
    public const string THEME_UNLOCK = "solitaire_theme_unlock";
    public const string THEME_USE = "solitaire_theme_use";
    public const string CLICK_BOTTOM_MENU = "solitaire_bottom_click";
    public const string CHEST_REWARD = "solitaire_reward";
    public const string SHOW_WING_BOX = "solitaire_flybox_show";
    public const string CLICK_WING_BOX = "solitaire_flybox_click";
    public const string END_PRESET_GAME = "solitaire_newplayer_round";
    public const string DAILY_CHALLENGE_ENTER = "solitaire_daily_enter";
    public const string DAILY_CHALLENGE_REWARD = "solitaire_daily_reward";
    public const string DAILY_BUBBLE_SHOW = "solitaire_bubbles_show";
    public const string DIALOG_GAME_EVENT_PACK_SHOW = "solitaire_eventgift_show";
    public const string COINS_BALANCE_CHANGE_SRC = "solitaire_coin_change";
    public const string COINS_BALANCE_CHANGE_DST = "solitaire_coin_total";
    public const string REQUEST_REWARDED_VIDEO_MANUALLY = "solitaire_video_request";
    public const string REWARDED_VIDEO_NO_NETWORK = "solitaire_video_nonetwork";
    public const string SHOW_RATING_DIALOG = "solitaire_rate_show";
    public const string SHOW_FEEDBACK_DIALOG = "solitaire_feedback_show";
    public const string SHOW_STAR_DIALOG = "solitaire_star_show";
    public const string JUMP_GP = "solitaire_star_gp";
    public const string SEND_FEEDBACK = "solitaire_feedback_send";

    /// <summary>
    /// These three names carry no "solitaire_" prefix, unlike the others.
    /// </summary>
    public const string TRIGGER_SHOW_VIDEO = "video_trigger_show";
    public const string TRIGGER_SHOW_INTERSTITIAL = "ad_full_trigger";
    public const string NEW_GAME_TIME = "new_game_time";

    public const string DAILY_REWARD_GET = "solitaire_dailyreward_get";
    public const string GAME_GIFT_SHOW = "solitaire_gamegift_show";
    public const string GAME_GIFT_CLICK = "solitaire_gamegift_click";
    public const string GAME_GIFT_COLLECT = "solitaire_gamegift_collect_click";
    public const string SOLITAIRE_COMBO = "solitaire_combo";

    /// <summary>
    /// Tabs are ints handed to the int overloads of the upload methods; values overlap between
    /// groups, so 1 and 2 each stand for several meanings.
    /// </summary>
    public const int TAB_REWARDED_VIDEO_UNITY = 1;
    public const int TAB_PAY_REMOVE_ADS = 1;
    public const int TAB_PAY_COINS_2500 = 2;
    public const int TAB_PAY_COINS_5500 = 3;
    public const int TAB_PAY_COINS_10000 = 4;
    public const int TAB_PAY_COINS_27000 = 5;
    public const int TAB_PAY_BIG_PACK = 6;
    public const int TAB_GAIN_COINS_ON_ENTER = 7;
    public const int TAB_GAIN_COINS_VIP = 8;
    public const int TAB_GAIN_COINS_VIP_LOGIN = 9;
    public const int TAB_GAIN_COINS_GIFT_BOX = 10;
    public const int TAB_POINTS_PAY_COINS_2500 = 1;
    public const int TAB_LOSE_PRESET_GAME = 2;
    public const int TAB_WIN_PRESET_GAME = 1;

    /// <summary>
    /// Entrance codes are strings because they travel as the entrance argument, which the upload
    /// methods take as text.
    /// </summary>
    public const string ENTRANCE_COIN_SHOW_CLICK = "1";
    public const string ENTRANCE_COIN_SHOW_LACK = "2";
    public const string ENTRANCE_POINTS_COIN_DIALOG = "1";
    public const string ENTRANCE_PAY_FROM_DIALOG_GAME = "1";
    public const string ENTRANCE_PAY_FROM_CUSTOM_SCENE = "2";

    public const string ENTRANCE_REWARDED_VIDEO_FROM_MAGIC_STICK = "1";
    public const string ENTRANCE_REWARDED_VIDEO_FROM_REFILL = "2";
    public const string ENTRANCE_REWARDED_VIDEO_FROM_CHEST = "3";
    public const string ENTRANCE_REWARDED_VIDEO_FROM_WING_BOX = "4";
    public const string ENTRANCE_REWARDED_VIDEO_FROM_DAILY_REWARD = "5";
    /// <summary>
    /// The numbering in this group jumps from "5" to "7".
    /// </summary>
    public const string ENTRANCE_REWARDED_VIDEO_FROM_RESULT_EXTRA = "7";
    public const string ENTRANCE_REWARDED_VIDEO_FROM_GIFT_BOX_COINS = "8";
    public const string ENTRANCE_REWARDED_VIDEO_FROM_GIFT_BOX_MAGIC = "9";

    public const string ENTRANCE_OPEN_GAME_FROM_DIALOG_GAME = "1";
    public const string ENTRANCE_OPEN_GAME_FROM_DIALOG_DEAD_END = "2";
    public const string ENTRANCE_OPEN_GAME_FROM_DIALOG_GAME_RESULT = "3";
    public const string ENTRANCE_OPEN_GAME_FROM_DIALOG_SETTINGS = "4";
    public const string ENTRANCE_OPEN_GAME_FROM_START_APP = "5";
    public const string ENTRANCE_OPEN_GAME_FROM_DAILY_CHALLENGE = "6";

    public const string ENTRANCE_UNLOCK_BACKDROP_FROM_PURCHASE = "1";
    public const string ENTRANCE_UNLOCK_BACKDROP_FROM_REDEEM = "2";
    public const string ENTRANCE_UNLOCK_BACKDROP_FROM_CHEST = "3";

    public const string ENTRANCE_SUBS_GAME_LAUNCH = "1";
    public const string ENTRANCE_SUBS_GAME_MENU = "2";
    public const string ENTRANCE_SUBS_THEME_STORE = "3";

    /// <summary>
    /// Tells whether the daily reward was taken for free or through a video.
    /// </summary>
    public const string DAILY_REWARD_GET_FREE = "1";
    public const string DAILY_REWARD_GET_VIDEO = "2";

    public const string INNER_STORE_BACKDROP_GET_THUMB = "solitaire_background_preview";
    public const string INNER_STORE_BACKDROP_DOWNLOAD = "solitaire_background_download";
    public const string INNER_STORE_THEME_GET_THUMB = "solitaire_theme_preview";
    public const string INNER_STORE_THEME_DOWNLOAD = "solitaire_theme_download";
    public const string INNER_STORE_CARDBACK_GET_THUMB = "solitaire_cardback_preview";
    public const string INNER_STORE_CARDBACK_DOWNLOAD = "solitaire_cardback_download";
    public const string INNER_STORE_CARDFACE_GET_THUMB = "solitaire_cardface_preview";
    public const string INNER_STORE_CARDFACE_DOWNLOAD = "solitaire_cardface_download";

    public const string SUBS_SHOW = "solitaire_subscription_show";
    public const string SUBS_CLICK = "solitaire_subscription_click";
    public const string SUBS_CLOSE = "solitaire_subscription_close";

    /// <summary>
    /// Success is 1 and failure is 0, the reverse order of how the pair reads.
    /// </summary>
    public const int INNER_STORE_TAB_SUCCESS = 1;
    public const int INNER_STORE_TAB_FAILURE = 0;

    public const string MODE_LEFT_HAND = "solitaire_lefthanded";
    /// <summary>
    /// On is 1 and off is 2, so 0 is not a valid value for this event.
    /// </summary>
    public const int TAB_MODE_LEFT_HAND_ON = 1;
    public const int TAB_MODE_LEFT_HAND_OFF = 2;

    /// <summary>
    /// Source tabs for coin balance changes; GetTab(ThemeConfigType) returns values 4 to 7 from
    /// this group.
    /// </summary>
    public const int TAB_COINS_CHANGE_IAP = 1;
    public const int TAB_COINS_CHANGE_CHEST_REWARD = 2;
    public const int TAB_COINS_CHANGE_REDEEM = 3;
    public const int TAB_COINS_CHANGE_BUY_BACKDROP = 4;
    public const int TAB_COINS_CHANGE_BUY_THEME = 5;
    public const int TAB_COINS_CHANGE_BUY_CARD_BACK = 6;
    public const int TAB_COINS_CHANGE_BUY_CARD_FACE = 7;

    /// <summary>
    /// Daily challenge returns 7 whatever the scoring; otherwise the scoring picks a pair and
    /// drawCount picks within it, e.g. VEGAS with drawCount 3 gives TAB_PAY_COINS_10000, which is
    /// 4, and STANDARD with 1 gives 1. Only the numbers matter here, not the pay names on the
    /// constants.
    /// </summary>
    public static int GetTab(Game.Mode mode, ScoringMethod scoring, int drawCount) {
        if (mode == Game.Mode.DailyChallenge) {
            return TAB_GAIN_COINS_ON_ENTER;
        } else {
            switch (scoring) {
                case ScoringMethod.STANDARD:
                    // Any drawCount other than exactly 1, including 0 or 3, takes the second
                    // value.
                    return drawCount == 1 ? TAB_POINTS_PAY_COINS_2500 : TAB_PAY_COINS_2500;
                case ScoringMethod.VEGAS:
                    return drawCount == 1 ? TAB_PAY_COINS_5500 : TAB_PAY_COINS_10000;
                case ScoringMethod.VEGAS_CUMULATIVE:
                    return drawCount == 1 ? TAB_PAY_COINS_27000 : TAB_PAY_BIG_PACK;
                default:
                    // Any scoring value not listed above yields 0.
                    return 0;
            }
        }
    }

    /// <summary>
    /// Maps a theme category to its coin-change tab, e.g. CardFace gives 7; unlisted categories
    /// fall through to 0.
    /// </summary>
    public static int GetTab(ThemeConfigType themeType) {
        switch (themeType) {
            case ThemeConfigType.MainTheme:
                return TAB_COINS_CHANGE_BUY_THEME;
            case ThemeConfigType.Backdrop:
                return TAB_COINS_CHANGE_BUY_BACKDROP;
            case ThemeConfigType.CardFace:
                return TAB_COINS_CHANGE_BUY_CARD_FACE;
            case ThemeConfigType.CardBack:
                return TAB_COINS_CHANGE_BUY_CARD_BACK;
        }
        return 0;
    }

    /// <summary>
    /// Normal mode maps the saved game mode ONE_RUN to 1, THREE_RUNS to 2 and FIVE_RUNS to 3; any
    /// other mode reads "daily_challenge_mode", where 1 gives 5 and 2 gives 4. Unmatched saved
    /// values return 0.
    /// </summary>
    public static int GetTab(Game.Mode mode) {
        if (mode == Game.Mode.Normal) {
            // Read at call time, so the result follows whatever was saved last, not the mode the
            // current game started with.
            switch (Prefs.Instance.GetInt(Prefs.KEY_GAME_MODE)) {
                case (int)GameMode.ONE_RUN:
                    return TAB_WIN_PRESET_GAME;
                case (int)GameMode.THREE_RUNS:
                    return TAB_LOSE_PRESET_GAME;
                case (int)GameMode.FIVE_RUNS:
                    return 3;
            }
        } else {
            // Every mode other than Normal takes this branch, not only DailyChallenge.
            switch (Prefs.Instance.GetInt("daily_challenge_mode")) {
                case 1:
                    return 5;
                case 2:
                    return 4;
            }
        }
        return 0;
    }
}
