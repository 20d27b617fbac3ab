using System;
using System.Globalization;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The current campaign ("activity"): its dates, the dialog that presents it, what it adds to the
/// game menu and to the chest after a win. It is read on first use from the optional JSON file
/// Resources/Config/activity; without that file there is no campaign and it is never ready.
/// File shape: {"start": "yyyy-MM-dd", "end": "yyyy-MM-dd" (exclusive), "summary": prefab path,
/// "game_menu": {"precheck": check, "asset": prefab path}, "chest_on_win": {"precheck": check,
/// "asset": prefab path, "coin_times": number}}, a check being what Prechecker.RunCheck takes.
/// </summary>
public static class Activity {
    private const string CONFIG_PATH = "Config/activity";

    private static bool sLoaded;
    private static JSONNode sConfig;

    /// <summary>
    /// Raised when the campaign has been read.
    /// </summary>
    public static event Action onReadyEvent;

    public static bool isReady {
        get {
            Load();
            return sConfig != null;
        }
    }

    public static bool isInValidTime {
        get {
            if (!isReady) {
                return false;
            }
            DateTime now = DateTime.Now;
            return now >= ParseDate(sConfig["start"]) && now < ParseDate(sConfig["end"]);
        }
    }

    /// <summary>
    /// What the coins in the chest after a win are multiplied by.
    /// </summary>
    public static float chestOnWinCoinTimes {
        get { return float.Parse(sConfig["chest_on_win"]["coin_times"].Value, CultureInfo.InvariantCulture); }
    }

    public static GameObject LoadSummaryAsset() {
        return Resources.Load<GameObject>(sConfig["summary"]);
    }

    public static bool PrecheckGameMenu() {
        return Prechecker.RunCheck(sConfig["game_menu"]["precheck"]);
    }

    public static GameObject LoadGameMenuAsset() {
        return Resources.Load<GameObject>(sConfig["game_menu"]["asset"]);
    }

    public static bool PrecheckChestOnWin() {
        return Prechecker.RunCheck(sConfig["chest_on_win"]["precheck"]);
    }

    public static GameObject LoadChestOnWinAsset() {
        return Resources.Load<GameObject>(sConfig["chest_on_win"]["asset"]);
    }

    private static void Load() {
        if (sLoaded) {
            return;
        }
        sLoaded = true;
        TextAsset file = Resources.Load<TextAsset>(CONFIG_PATH);
        if (file == null) {
            return;
        }
        sConfig = JSON.Parse(file.text);
        if (onReadyEvent != null) {
            onReadyEvent();
        }
    }

    private static DateTime ParseDate(string date) {
        return DateTime.ParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture);
    }
}
