using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Reads Resources/ThemeLocalConfig: the built-in item ids per type and the winnable items, which are
/// awarded when the win count reaches winCounts[item.winOrder].
/// </summary>
public class ThemeLocalConfigReader {

    private static JSONClass sConfig;
    private static WinnableThemeConfig sWinnableConfig;

    static JSONClass config {
        get {
            if (sConfig == null) {
                sConfig = JSON.Parse(Resources.Load<TextAsset>("ThemeLocalConfig").text).AsObject;
            }
            return sConfig;
        }
    }

    /// <summary>
    /// The ids of the built-in items of a type; empty for a type without any.
    /// </summary>
    public static string[] GetLocalResourceArray(ThemeConfigType type) {
        JSONArray idArr = config[type.ToString()].AsArray;
        if (idArr == null) {
            return new string[0];
        }
        string[] ids = new string[idArr.Count];
        for (int i = 0; i < ids.Length; i++) {
            ids[i] = idArr[i];
        }
        return ids;
    }

    /// <summary>
    /// The winnable items and their win thresholds. The host's A/B setting, when it gives one,
    /// replaces the thresholds of the config file.
    /// </summary>
    public static WinnableThemeConfig GetWinnableConfig() {
        if (sWinnableConfig == null) {
            JSONClass winnableJson = config["winnable"].AsObject;
            WinnableThemeConfig winnableConfig = new WinnableThemeConfig();
            JSONArray itemArr = winnableJson["items"].AsArray;
            winnableConfig.items = new WinnableThemeConfig.WinnableItem[itemArr.Count];
            for (int i = 0; i < itemArr.Count; i++) {
                WinnableThemeConfig.WinnableItem item = new WinnableThemeConfig.WinnableItem();
                item.id = itemArr[i]["id"].AsInt;
                item.winOrder = itemArr[i]["winOrder"].AsInt;
                item.tab = itemArr[i]["tab"].AsInt;
                winnableConfig.items[i] = item;
            }
            winnableConfig.winCounts = AppUtils.winnableThemeItems;
            if (winnableConfig.winCounts == null) {
                JSONArray countArr = winnableJson["winCounts"].AsArray;
                winnableConfig.winCounts = new int[countArr.Count];
                for (int i = 0; i < countArr.Count; i++) {
                    winnableConfig.winCounts[i] = countArr[i].AsInt;
                }
            }
            sWinnableConfig = winnableConfig;
        }
        return sWinnableConfig;
    }

    /// <summary>
    /// Called right after "win_count" went up: the items whose threshold is exactly the new count.
    /// </summary>
    public static WinnableThemeConfig.WinnableItem[] GetItemsReachWinCount() {
        int winCount = Prefs.Instance.GetInt("win_count");
        WinnableThemeConfig winnableConfig = GetWinnableConfig();
        List<WinnableThemeConfig.WinnableItem> reached = new List<WinnableThemeConfig.WinnableItem>();
        foreach (WinnableThemeConfig.WinnableItem item in winnableConfig.items) {
            if (item.winOrder < winnableConfig.winCounts.Length && winnableConfig.winCounts[item.winOrder] == winCount) {
                reached.Add(item);
            }
        }
        return reached.ToArray();
    }
}
