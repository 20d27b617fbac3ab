/*
 * Connects the game to a native host for interstitial, banner and rewarded-video ads. Each AdEntry
 * maps to a numeric module id. Load, show and hide requests go out through
 * AppUtils.SendHostMessage with that id, and the host's replies arrive as strings in
 * HandleMessage. HandleMessage updates the loaded flags and last-close times, then calls that
 * entry's callback. Rewarded video instead goes through a Java bridge object on the current
 * Android activity; when no video is ready, a waiting dialog with a 15-second timeout covers the
 * load. One instance survives scene loads, and Awake creates BannerManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class AdManager : MonoBehaviour
{
    public enum AdEntry
    {
        FullScreenExitApp,
        FullScreenEnterGame,
        FullScreenResumeGame,
        BottomBanner,
        BottomBannerMopub,
        GameMenu
    }

    public enum AdState
    {
        Loaded,
        Shown,
        Finished,
        Skipped,
        Failed
    }

    public enum RewardedVideoState
    {
        Loaded,
        Shown,
        Finished,
        Error,
        Cancel,
    }


    /// <summary>
    /// Outgoing request codes (4300–4304) and incoming notice codes (4310–4319) share the host
    /// message channel, and HandleMessage switches only on the 431x notice values.
    /// </summary>
    private const int MSG_START_LOAD_AD = 4300;
    private const int MSG_START_SHOW_AD = 4301;
    private const int MSG_START_HIDE_AD = 4302;
    private const int START_SHOW_REWARDED_VIDEO = 4303;
    private const int START_LAUNCH_INTERSTITIAL = 4304;
    private const int NOTIFY_TO_UNITY_AD_MODULE_LOADED = 4310;
    private const int NOTIFY_TO_UNITY_AD_MODULE_SHOWN = 4311;
    private const int NOTIFY_TO_UNITY_AD_MODULE_CLOSED = 4312;
    private const int NOTIFY_TO_UNITY_REWARDED_VIDEO_LOADED = 4313;
    private const int NOTIFY_TO_UNITY_REWARDED_VIDEO_STARTED = 4314;
    private const int NOTIFY_TO_UNITY_REWARDED_VIDEO_FINISHED = 4315;
    private const int NOTIFY_TO_UNITY_REWARDED_VIDEO_ERROR = 4316;
    private const int NOTIFY_TO_UNITY_REWARDED_VIDEO_READY = 4317;
    private const int NOTIFY_TO_UNITY_REWARDED_VIDEO_CANCEL = 4318;
    private const int NOTIFY_TO_UNITY_SHOW_RESUME_GAME_INTERSTITIAL = 4319;

    /// <summary>
    /// These four maps are filled together in InitVirtualModuleIds for the same five entries;
    /// BottomBannerMopub has no id, so TryGetValue skips it and direct indexer reads such as those
    /// in HideAd or GetAdVmid throw KeyNotFoundException.
    /// </summary>
    private IDictionary<AdEntry, int> mVirtualModuleIds;
    private IDictionary<int, AdEntry> mVirtualModuleEntrys;
    private IDictionary<AdEntry, System.Action<AdState, int, string>> mVirtualModuleCallbacks;
    /// <summary>
    /// Keyed by module id, set true by a host load notice and reset when an interstitial is shown,
    /// so IsAdLoaded only reflects what the host has reported.
    /// </summary>
    private IDictionary<int, bool> mIsVirtualModuleLoaded;

    /// <summary>
    /// Single slot: AddRewardedVideoListener replaces any earlier listener.
    /// </summary>
    private System.Action<RewardedVideoState, int, int, string> rewardedVideoCallback;

    /// <summary>
    /// Non-null only while a waiting dialog's timeout is pending; HandleMessage uses this to decide
    /// whether a newly loaded video is shown at once.
    /// </summary>
    private Coroutine rewardedVideoRequestTimeOut;
    /// <summary>
    /// Entrance from the latest ShowRewardedVideo call, reused for analytics and for the retry from
    /// the load-fail dialog.
    /// </summary>
    private int rewardedVideoEntrance;
    private DialogController dialogRequestVideo;

    private static AdManager sInstance = null;

    /// <summary>
    /// Real-time seconds since startup at each entry's last close notice, written by MarkShowTime.
    /// </summary>
    private IDictionary<AdEntry, float> mAdLastShownTime = new Dictionary<AdEntry, float>();

    public static float interstitialInterval
    {
        get
        {
            return AppUtils.isInterstitialWild ? 10 : 30;
        }
    }

    public static AdManager GetInstance()
    {
        // AddComponent runs Awake immediately, which stores sInstance, so GetComponent returns
        // that same component and later calls take the fast path.
        if (sInstance == null)
        {
            GameObject go = new GameObject();
            go.name = "AdManager";
            go.AddComponent<AdManager>();
            return go.GetComponent<AdManager>();
        }
        return sInstance;
    }

    public float GetLastShownTime(AdEntry entry)
    {
        if (mAdLastShownTime.ContainsKey(entry))
        {
            return mAdLastShownTime[entry];
        }
        // -1 means no close has been seen yet; ShowAdOutOfInterval treats any negative value as
        // allowed to show.
        return -1;
    }

    void Awake()
    {
        // Order matters: sInstance and the id maps must exist before BannerManager's constructor
        // calls AdManager.GetInstance().AddAdListener, which writes into mVirtualModuleCallbacks.
        sInstance = this;
        DontDestroyOnLoad(this);
        InitVirtualModuleIds();
        LoadAllAds();
        BannerManager.GetInstance();
    }

    void InitVirtualModuleIds()
    {
        mVirtualModuleIds = new Dictionary<AdEntry, int>();
        // Every notice reaching HandleMessage must carry one of these ids in arg1, or the
        // reverse-map lookups throw.
        mVirtualModuleIds.Add(AdEntry.FullScreenEnterGame, 7980);
        mVirtualModuleIds.Add(AdEntry.FullScreenExitApp, 7981);
        mVirtualModuleIds.Add(AdEntry.BottomBanner, 7983);
        mVirtualModuleIds.Add(AdEntry.FullScreenResumeGame, 7982);
        mVirtualModuleIds.Add(AdEntry.GameMenu, 7984);
        
        mVirtualModuleEntrys = new Dictionary<int, AdEntry>();
        mIsVirtualModuleLoaded = new Dictionary<int, bool>();
        // Builds the reverse map and a false loaded flag per id; a duplicate id would make Add
        // throw.
        foreach (AdEntry entry in mVirtualModuleIds.Keys)
        {
            mVirtualModuleEntrys.Add(mVirtualModuleIds[entry], entry);
            mIsVirtualModuleLoaded.Add(mVirtualModuleIds[entry], false);
        }

        mVirtualModuleCallbacks = new Dictionary<AdEntry, Action<AdState, int, string>>();
        foreach (AdEntry entry in mVirtualModuleIds.Keys)
        {
            // Seeding null for each entry keeps the indexer reads in the notice handlers from
            // throwing before any listener is added.
            mVirtualModuleCallbacks.Add(entry, null);
        }
    }

    void LoadAllAds()
    {
        if (!IsAdRemoved())
        {
            foreach (int vmid in mVirtualModuleIds.Values)
            {
                // Banner entries are skipped here; BannerManager loads the banner when a new game
                // starts.
                if(mVirtualModuleEntrys[vmid] != AdEntry.BottomBanner && mVirtualModuleEntrys[vmid] != AdEntry.BottomBannerMopub)
                    AppUtils.SendHostMessage(MSG_START_LOAD_AD, vmid, 0);
            }
        }
    }

    /// <summary>
    /// adSrcType travels as the message's second argument; an entry without an id is ignored.
    /// </summary>
    public void LoadAd(AdEntry entry, int adSrcType = 0)
    {
        int vmid;
        if (mVirtualModuleIds.TryGetValue(entry, out vmid))
        {
            AppUtils.SendHostMessage(MSG_START_LOAD_AD, vmid, adSrcType);
        }
    }

    /// <summary>
    /// Returns true only when a show request was sent; the trigger event for interstitials fires
    /// whenever ads are not removed, whether or not the ad is loaded.
    /// </summary>
    public bool ShowAdIfCan(AdEntry entry, System.Action<AdState, int, string> adCallback = null)
    {
        if (IsAdEvaded())
        {
            return false;
        }
        if (!IsAdRemoved())
        {
            if(IsInterstitialAdEntry(entry))
                AppUtils.Upload103("ad_full_trigger", string.Empty, entry.ToString(), 0);
            if (IsAdLoaded(entry))
            {
                ShowAd(entry, adCallback);
                return true;
            }
        }
        return false;
    }
    public void ShowAd(AdEntry entry, System.Action<AdState, int, string> adCallback = null)
    {
        int vmid;
        if (mVirtualModuleIds.TryGetValue(entry, out vmid))
        {
            // The module id is sent as both message arguments.
            AppUtils.SendHostMessage(MSG_START_SHOW_AD, vmid, vmid);
            // Only a non-null callback replaces the entry's single listener slot, so ShowAd with a
            // callback evicts a listener set through AddAdListener, for the bottom banner the
            // BannerManager one.
            if (adCallback != null)
            {
                mVirtualModuleCallbacks[entry] = adCallback;
            }
        }
    }

    public void HideAd(AdEntry entry)
    {
        AppUtils.SendHostMessage(MSG_START_HIDE_AD, mVirtualModuleIds[entry], mVirtualModuleIds[entry]);
    }

    void ShowAdOutOfInterval(AdEntry entry, float interval, System.Action<AdState, int, string> adCallback = null)
    {
        if (IsAdEvaded())
        {
            return;
        }

        float lastShownTime = GetLastShownTime(entry);
        // Example: interval 30, last close at 100 s, now 125 s gives 25 < 30 and nothing happens;
        // at 131 s it gives 31 ≥ 30 and the ad is shown if loaded.
        bool canShow = lastShownTime < 0 || Time.realtimeSinceStartup - lastShownTime >= interval;

        if (canShow)
        {
            if(IsInterstitialAdEntry(entry))
                AppUtils.Upload103("ad_full_trigger", string.Empty, entry.ToString(), 0);
            if (IsAdLoaded(entry))
            {
                ShowAd(entry, adCallback);
            }
        }
    }

    public void ShowAdOutOfIntervalIfCan(AdEntry entry, float interval, System.Action<AdState, int, string> adCallback = null)
    {
        if (!IsAdRemoved())
        {
            ShowAdOutOfInterval(entry, interval, adCallback);
        }
    }

    /// <summary>
    /// Called on each close notice, so intervals count from when the ad was dismissed, not when it
    /// was requested.
    /// </summary>
    private void MarkShowTime(AdEntry entry)
    {
        if (mAdLastShownTime.ContainsKey(entry))
        {
            mAdLastShownTime[entry] = Time.realtimeSinceStartup;
        }
        else
        {
            mAdLastShownTime.Add(entry, Time.realtimeSinceStartup);
        }
    }


    public bool IsAdLoaded(AdEntry entry)
    {
        int vmid;
        bool loaded = false;
        if (mVirtualModuleIds.TryGetValue(entry, out vmid))
        {
            loaded = mIsVirtualModuleLoaded[vmid];
        }
        return loaded;
    }

    public int GetAdVmid(AdEntry entry)
    {
        return mVirtualModuleIds[entry];
    }

    public bool IsAdRemoved()
    {
        // A purchase of any of ids 0, 1 or 2 disables ads; BannerManager.OnPurchaseUpdate checks
        // the same three ids.
        return IapManager.IsPurchased(0)
            || IapManager.IsPurchased(2)
            || IapManager.IsPurchased(1);
    }

    public void AddAdListener(AdEntry entry, System.Action<AdState, int, string> listener)
    {
        // Overwrites rather than adds, leaving one listener per entry.
        mVirtualModuleCallbacks[entry] = listener;
    }

    public void RemoveAdListener(AdEntry entry)
    {
        mVirtualModuleCallbacks[entry] = null;
    }

    void OnVirtualModuleAdLoaded(int vmid, int arg2, string extra)
    {
        // Set before the callback so a listener that calls IsAdLoaded or ShowAdIfCan, as
        // BannerManager's does, already sees the ad as ready.
        mIsVirtualModuleLoaded[vmid] = true;
        print("VMID Loaded == " + vmid);
        AdEntry entry = mVirtualModuleEntrys[vmid];
        Action<AdState, int, string> callback = mVirtualModuleCallbacks[entry];
        if (callback != null)
        {
            callback(AdState.Loaded, arg2, extra);
        }
    }

    void OnVirtualModuleAdShown(int vmid, int arg2, string extra)
    {
        // Interstitial entries need a new load before IsAdLoaded is true again after a show;
        // banner entries keep their flag.
        if(mVirtualModuleEntrys[vmid] != AdEntry.BottomBanner && mVirtualModuleEntrys[vmid] != AdEntry.BottomBannerMopub)
            mIsVirtualModuleLoaded[vmid] = false;
        print("VM shown === " + vmid);
        AdEntry entry = mVirtualModuleEntrys[vmid];
        Action<AdState, int, string> callback = mVirtualModuleCallbacks[entry];
        if (callback != null)
        {
            callback(AdState.Shown, arg2, extra);
        }
    }

    void OnVirtualModuleAdClosed(int vmid, int arg2, string extra)
    {
        // Closing the exit-app interstitial calls Application.Quit; the callback below still runs.
        if (vmid == mVirtualModuleIds[AdEntry.FullScreenExitApp])
        {
            Application.Quit();
        }

        AdEntry entry = mVirtualModuleEntrys[vmid];
        Action<AdState, int, string> callback = mVirtualModuleCallbacks[entry];
        if (callback != null)
        {
            callback(AdState.Finished, arg2, extra);
        }
        print("VM closed === " + vmid);
    }

    public void ShowRewardedVideo(int entrance)
    {
        if (IsAdEvaded()) return;
        rewardedVideoEntrance = entrance;
        // Shows at once if ready, otherwise waits for a load under a dialog and timeout when
        // online, otherwise shows a no-network toast.
        if (IsRewardedVideoReady())
        {
            CallShowRewardedVideo();
        }
        else if (AppUtils.IsNetworkConnected())
        {
            GameObject prefab = DialogManager.Instance.LoadDialog("DialogRequestRewardVideo");
            dialogRequestVideo = DialogManager.Instance.ShowDialog(prefab);
            // Whichever ends the wait first, the user dismissing, a load notice or the timeout,
            // this handler drops the dialog reference and cancels any pending timeout.
            dialogRequestVideo.onDialogEvent += delegate(DialogController sender, DialogController.EventType etype)
            {
                if (etype == DialogController.EventType.AnimateDismissStart)
                {
                    this.dialogRequestVideo = null;
                    if (this.rewardedVideoRequestTimeOut != null)
                    {
                        StopCoroutine(this.rewardedVideoRequestTimeOut);
                        this.rewardedVideoRequestTimeOut = null;
                    }
                }
            };
            rewardedVideoRequestTimeOut = StartCoroutine(RequestVideoTimeOut());
            PreloadRewardedVideos();
        }
        else
        {
            AppUtils.SendHostMessage(GameConstants.MSG_SHOW_TOAST, 0, 0, "No videos, connect your device to 3G or Wi-Fi");
            AppUtils.Upload101("solitaire_video_nonetwork", string.Empty, rewardedVideoEntrance.ToString(), 0, true);
        }
        // These two events are sent on every branch, including the offline one.
        AppUtils.Upload103("video_trigger_show", string.Empty, entrance.ToString(), 0);
        AppUtils.UACTrackEvent("solitaire_video_start");
    }

    IEnumerator RequestVideoTimeOut()
    {
        yield return new WaitForSeconds(15);
        // Cleared before Dismiss so the dismiss handler does not stop this running coroutine, and
        // so a later load notice no longer auto-shows the video.
        rewardedVideoRequestTimeOut = null;
        if (dialogRequestVideo != null)
        {
            dialogRequestVideo.Dismiss();
        }
        GameObject prefab = DialogManager.Instance.LoadDialog("DialogVideoLoadFail");
        DialogVideoLoadFailController dialog = DialogManager.Instance.ShowDialog(prefab) as DialogVideoLoadFailController;
        // Continue reruns the whole flow with the saved entrance, which may open a new waiting
        // dialog and timeout.
        dialog.onClickContinue = delegate
        {
            ShowRewardedVideo(this.rewardedVideoEntrance);
        };
        AppUtils.Upload101("solitaire_video_request", string.Empty, rewardedVideoEntrance.ToString(), 1, true);

    }

    void CallShowRewardedVideo()
    {
        // Each call looks the bridge up again through the current Android activity; this works
        // only in an Android player.
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject rvBridge = jo.Call<AndroidJavaObject>("getRewardedVideoUnityBridge");
        rvBridge.Call("showRewardedVideo");
        print("call showRewardedVideo");
    }

    public bool IsRewardedVideoReady()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject rvBridge = jo.Call<AndroidJavaObject>("getRewardedVideoUnityBridge");
        bool isReady = rvBridge.Call<bool>("isRewardedVideoReady");
        print("IsRewardedVideoReady = " + isReady);
        return isReady;
    }

    public void PreloadRewardedVideos()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject rvBridge = jo.Call<AndroidJavaObject>("getRewardedVideoUnityBridge");
        rvBridge.Call("preloadRewardedVideo");
        print("call preloadRewardedVideo");
    }

    public void AddRewardedVideoListener(System.Action<RewardedVideoState, int, int, string> callback)
    {
        rewardedVideoCallback = callback;
    }

    public void RemoveRewardedVideoListener()
    {
        rewardedVideoCallback = null;
    }

    public void HandleMessage(String msgString)
    {
        // The host sends a serialized message whose what selects the notice; arg1 carries the
        // module id for the ad-module notices.
        var msg = Message.Obtain(msgString);
        switch (msg.what)
        {
            case NOTIFY_TO_UNITY_AD_MODULE_LOADED:
                OnVirtualModuleAdLoaded(msg.arg1, msg.arg2, msg.extra);
                break;
            case NOTIFY_TO_UNITY_AD_MODULE_SHOWN:
                OnVirtualModuleAdShown(msg.arg1, msg.arg2, msg.extra);
                break;
            case NOTIFY_TO_UNITY_AD_MODULE_CLOSED:
                // The close time is recorded before the callback, so listeners already see it
                // through GetLastShownTime.
                MarkShowTime(mVirtualModuleEntrys[msg.arg1]);
                OnVirtualModuleAdClosed(msg.arg1, msg.arg2, msg.extra);
                break;
            case NOTIFY_TO_UNITY_REWARDED_VIDEO_LOADED:
                AppUtils.Upload103WithTab("solitaire_video_ready", msg.extra, msg.arg1);
                if (this.rewardedVideoCallback != null)
                {
                    this.rewardedVideoCallback(RewardedVideoState.Loaded, msg.arg1, msg.arg2, msg.extra);
                }
                // Auto-show happens only while a request's timeout is still pending; a load with
                // no request in progress only notifies the listener.
                if (this.rewardedVideoRequestTimeOut != null && IsRewardedVideoReady())
                {
                    if (this.dialogRequestVideo != null)
                    {
                        this.dialogRequestVideo.Dismiss();
                    }
                    CallShowRewardedVideo();
                    AppUtils.Upload101("solitaire_video_request", string.Empty, rewardedVideoEntrance.ToString(), 0, true);
                }
                break;
            case NOTIFY_TO_UNITY_REWARDED_VIDEO_STARTED:
                if (this.rewardedVideoCallback != null)
                {
                    this.rewardedVideoCallback(RewardedVideoState.Shown, msg.arg1, msg.arg2, msg.extra);
                }
                break;
            case NOTIFY_TO_UNITY_REWARDED_VIDEO_FINISHED:
                // A finish notice with arg2 other than 1 is dropped without telling the listener.
                if (this.rewardedVideoCallback != null && msg.arg2 == 1)
                {
                    AppUtils.Upload103("solitaire_video_start", msg.extra, rewardedVideoEntrance.ToString(), msg.arg1);
                    this.rewardedVideoCallback(RewardedVideoState.Finished, msg.arg1, msg.arg2, msg.extra);
                }
                break;
            case NOTIFY_TO_UNITY_REWARDED_VIDEO_ERROR:
                if (this.rewardedVideoCallback != null)
                {
                    this.rewardedVideoCallback(RewardedVideoState.Error, msg.arg1, msg.arg2, msg.extra);
                }
                break;
            case NOTIFY_TO_UNITY_REWARDED_VIDEO_CANCEL:
                if (this.rewardedVideoCallback != null)
                {
                    this.rewardedVideoCallback(RewardedVideoState.Cancel, msg.arg1, msg.arg2, msg.extra);
                }
                break;
            case NOTIFY_TO_UNITY_SHOW_RESUME_GAME_INTERSTITIAL:
                // The host asks for the resume interstitial; it is shown only if loaded and ads
                // are not removed.
                ShowAdIfCan(AdEntry.FullScreenResumeGame);
                break;
        }
    }

    void BannerCloseByUser()
    {
        // BannerManager hides the banner and keeps it hidden until the next new game.
        BannerManager.GetInstance().InjectEvent(BannerManager.SourceEvent.BannerCloseByUser);
    }

    public bool IsAdEvaded()
    {
        return false;
    }

    private bool IsInterstitialAdEntry(AdEntry adEntry)
    {
        // Banner and GameMenu entries are not interstitials and skip the trigger event.
        return adEntry == AdEntry.FullScreenEnterGame || adEntry == AdEntry.FullScreenExitApp || adEntry == AdEntry.FullScreenResumeGame;
    }

    public void TryShowLaunchInterstitial()
    {
        if (!IsAdRemoved())
        {
            AppUtils.Upload103("ad_full_trigger", string.Empty, "FullScreenOnLaunch", 0);
            // The launch interstitial has no module id and no loaded check here; the request goes
            // straight to the host.
            AppUtils.SendHostMessage(START_LAUNCH_INTERSTITIAL, 0, 0);
        }
    }
}
