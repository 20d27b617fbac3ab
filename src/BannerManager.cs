/*
 * Decides when the bottom banner may be visible and drives its loading, as a plain singleton that
 * borrows the AdManager component to run coroutines. Game code reports UI and game events through
 * InjectEvent, which updates counters and flags, then hides the banner or asks AdManager to show
 * it. AdManager's BottomBanner callback feeds load and show notices back in and on to registered
 * listeners. A purchase of any ad-removal id hides the banner.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BannerManager
{
    private const int ADTYPE_MOPUB = 39;
    public enum SourceEvent
    {
        DialogShown,
        DialogHide,
        GameWinBegin,
        GameWinEnd,
        BannerLoaded,
        RemoveAds,
        StartFirstFrame,
        StartNewGame,
        BannerCloseByUser
    }

    private static BannerManager sInstance = null;
    private List<Action<AdManager.AdState, int>> mListeners = new List<Action<AdManager.AdState, int>>();

    private bool mGameWin;
    private bool mFirstFrameStarted;
    private int mDialogShownCount;
    /// <summary>
    /// Starts true, so no banner is shown before the first StartNewGame.
    /// </summary>
    private bool mDontShowBeforeNextGame = true;
    private float lastLoadTime;
    private Coroutine waitAndReload;
    private AdManager.AdEntry showingEntry;
    private int bannerType = -1;

    private BannerManager()
    {
        // Takes AdManager's single BottomBanner listener slot.
        AdManager.GetInstance().AddAdListener(AdManager.AdEntry.BottomBanner, OnBannerStateChanged);
        IapManager.AddPurchaseUpdateListener(OnPurchaseUpdate);
    }

    public static BannerManager GetInstance()
    {
        if (sInstance == null)
        {
            sInstance = new BannerManager();
        }
        return sInstance;
    }

    public void InjectEvent(SourceEvent srcEvent)
    {
        switch (srcEvent)
        {
            case SourceEvent.DialogHide:
                // Example: two DialogShown and one DialogHide leave 1, so the banner stays hidden.
                mDialogShownCount--;
                break;
            case SourceEvent.DialogShown:
                mDialogShownCount++;
                break;
            case SourceEvent.GameWinBegin:
                mGameWin = true;
                break;
            case SourceEvent.GameWinEnd:
                mGameWin = false;
                break;
            case SourceEvent.RemoveAds:
                AdManager.GetInstance().HideAd(AdManager.AdEntry.BottomBanner);
                // Returns before the visibility check so the banner is not shown again right after
                // hiding.
                return;
            case SourceEvent.StartFirstFrame:
                mFirstFrameStarted = true;
                break;
            case SourceEvent.StartNewGame:
                mDontShowBeforeNextGame = false;
                // Cancels the previous game's pending reload before hiding, reloading and
                // rescheduling.
                showingEntry = AdManager.AdEntry.BottomBanner;
                if(waitAndReload != null)
                {
                    AdManager.GetInstance().StopCoroutine(waitAndReload);
                    waitAndReload = null;
                }
                AdManager.GetInstance().HideAd(AdManager.AdEntry.BottomBanner);
                LoadAd();
                float interval = GetBannerConfig();
                // A non-positive config value disables the timed reload.
                if (interval > 0)
                {
                    waitAndReload = AdManager.GetInstance().StartCoroutine(WaitAndReloadAd(interval));
                }
                break;
            case SourceEvent.BannerCloseByUser:
                mDontShowBeforeNextGame = true;
                AdManager.GetInstance().HideAd(AdManager.AdEntry.BottomBanner);
                lastLoadTime = Time.realtimeSinceStartup;
                break;

        }
        // Runs after every event except RemoveAds, including BannerLoaded, which has no case of
        // its own.
        if (mDialogShownCount > 0 || mGameWin)
        {
            AdManager.GetInstance().HideAd(AdManager.AdEntry.BottomBanner);
        }
        else if (mFirstFrameStarted && !mDontShowBeforeNextGame)
        {
            Debug.Log("vmid:6957 show ad = " + showingEntry + ", is Loaded = " + AdManager.GetInstance().IsAdLoaded(showingEntry));
            AdManager.GetInstance().ShowAdIfCan(showingEntry);
        }
    }

    IEnumerator WaitAndReloadAd(float secs)
    {
        yield return new WaitForSeconds(secs);
        if (!AdManager.GetInstance().IsAdRemoved())
        {
            // The timed reload asks for source type ADTYPE_MOPUB and runs once per new game.
            AdManager.GetInstance().LoadAd(AdManager.AdEntry.BottomBanner, ADTYPE_MOPUB);
        }
        waitAndReload = null;
    }

    private float GetBannerConfig()
    {
        return AppUtils.botBannerConfig;
    }

    public void LoadAd()
    {
        if (!AdManager.GetInstance().IsAdRemoved())
        {
            AdManager.GetInstance().LoadAd(AdManager.AdEntry.BottomBanner);
        }
    }

    public void AddBannerListener(Action<AdManager.AdState, int> listener)
    {
        mListeners.Add(listener);
    }

    public void RemoveBannerListener(Action<AdManager.AdState, int> listener)
    {
        mListeners.Remove(listener);
    }

    void OnBannerStateChanged(AdManager.AdState state, int arg2, string extra)
    {
        if (showingEntry == AdManager.AdEntry.BottomBanner && state == AdManager.AdState.Loaded)
        {
            InjectEvent(SourceEvent.BannerLoaded);
        }
        else if (state == AdManager.AdState.Shown)
        {
            if(!string.IsNullOrEmpty(extra))
            {
                // int.Parse throws on a non-numeric extra.
                bannerType = int.Parse(extra);
            }
            else
            {
                bannerType = -1;
            }
        }
        // Listeners get state and arg2 only; extra is not passed on.
        for (int i = 0; i < mListeners.Count; i++)
        {
            mListeners[i](state, arg2);
        }
    }

    void OnBannerMopubStateChanged(AdManager.AdState state, int arg2, string extra)
    {
        if (state == AdManager.AdState.Loaded && showingEntry == AdManager.AdEntry.BottomBannerMopub)
        {
            InjectEvent(SourceEvent.BannerLoaded);
        }
        for (int i = 0; i < mListeners.Count; i++)
        {
            mListeners[i](state, arg2);
        }
    }

    void OnPurchaseUpdate(int id, bool purchased)
    {
        // A notice with purchased false does not show the banner again.
        if (id == 0 || id == 2 || id == 1)
        {
            if (purchased)
            {
                InjectEvent(SourceEvent.RemoveAds);
            }
        }
    }
}
