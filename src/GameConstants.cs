/*
 * Message codes exchanged with the native host through AppUtils.SendHostMessage, and analytics
 * event names with their counts. The host messages share one numeric code space with AdManager's
 * private 43xx codes, so colliding values could not be told apart on that channel.
 */
using UnityEngine;

public class GameConstants {

    /// <summary>
    /// Codes here cover rating, toasts, version checks, consent, store assets, redeem codes and
    /// external links; AdManager sends MSG_SHOW_TOAST with its text as the extra string.
    /// </summary>
    public const int MSG_OPEN_INTEGRAL_WALL = 4014;
    public const int MSG_ON_BACK_PRESSED_TO_EXIT_VIA_UNITY = 4100;
    public const int MSG_SHOW_RATING_GUIDE = 4102;
    public const int MSG_SHOW_TOAST = 4103;
    public const int MSG_REQUEST_NEW_VERSION_CONFIG = 4400;
    public const int NOTIFY_TO_UNITY_NEW_VERSION_RESPONSE_RECEIVED = 4402;
    public const int MSG_GDPR_AGREE = 4404;
    public const int MSG_GDPR_DISAGREE = 4405;
    public const int MSG_GDPR_CHECK = 4407;
    public const int MSG_GDPR_SHOW = 4408;
    public const int MSG_GDPR_RESULT_DISAGREE = 4499;
    public const int MSG_GOTO_DOWNLOAD = 4403;
    public const int MSG_REQUEST_INNER_STORE_BG = 4500;
    public const int MSG_RESULT_INNER_STORE_BG = 4501;
    public const int MSG_REQUEST_INNER_STORE_THEME = 4502;
    public const int MSG_RESULT_INNER_STORE_THEME = 4503;
    public const int MSG_REQUEST_INNER_STORE_CARD_F = 4504;
    public const int MSG_RESULT_INNER_STORE_CARD_F = 4505;
    public const int MSG_REQUEST_INNER_STORE_CARD_B = 4506;
    public const int MSG_RESULT_INNER_STORE_CARD_B = 4507;
    public const int MSG_CHECK_REDEEM_CODE = 4104;
    public const int MSG_RESULT_CHECK_REDEEM_CODE = 4298;
    public const int MSG_JUMP_BROWSER = 4105;
    public const int MSG_JUMP_GOOGLE_PLAY = 4106;

    /// <summary>
    /// UAC_EVENT_VIDEO_START matches the literal AdManager passes to AppUtils.UACTrackEvent, so
    /// renaming one without the other splits the event.
    /// </summary>
    public const string UAC_EVENT_WIN = "solitaire_game_win";
    public const int UAC_EVENT_WIN_COUNT = 3;
    public const string UAC_EVENT_ITEM_USE = "solitaire_items_use";
    public const int UAC_EVENT_ITEM_USE_COUNT = 3;
    public const string UAC_EVENT_VIDEO_START = "solitaire_video_start";
    public const string UAC_EVENT_DAILY_CHALLENGE_BEGIN = "solitaire_daily_enter";
    public const string UAC_EVENT_AD_CLICK = "solitaire_ad_click";
    public const string UAC_EVENT_STORE_ENTER = "solitaire_shop_enter";
    public const string UAC_EVENT_STORE_UNLOCK_BG_COIN = "solitaire_background_unlock";
    public const string UAC_EVENT_STORE_UNLOCK_THEME = "solitaire_theme_unlock";
    public const string UAC_EVENT_DAILY_CHALLENGE_REWARD = "solitaire_daily_reward";
}
