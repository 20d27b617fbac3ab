using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The stored deal numbers: seeds for NumberedBasicGameData whose deals can be won. They are read
/// from Resources/Config/card_distributions, whitespace-separated numbers; lines starting with '#'
/// are comments.
/// </summary>
public static class CardDistributionSelector {
    private const string CONFIG_PATH = "Config/card_distributions";

    private static List<int> sGameNumbers = new List<int>();

    public static void Load() {
        sGameNumbers.Clear();
        foreach (string line in Resources.Load<TextAsset>(CONFIG_PATH).text.Split('\n')) {
            if (line.StartsWith("#")) {
                continue;
            }
            foreach (string number in line.Split(new char[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries)) {
                sGameNumbers.Add(int.Parse(number));
            }
        }
    }

    public static int GetCapacity() {
        return sGameNumbers.Count;
    }

    public static int GetGameNumber(int index) {
        return sGameNumbers[index];
    }

    /// <summary>
    /// The deal of a calendar day: the same for everyone on that day, walking through the stored
    /// numbers one day after another.
    /// </summary>
    public static int GetDistributionValue(DateTime date) {
        int days = (int)(date.Date - new DateTime(2000, 1, 1)).TotalDays;
        return sGameNumbers[((days % sGameNumbers.Count) + sGameNumbers.Count) % sGameNumbers.Count];
    }
}
