// Script pieces the tests share.
using System.Linq;

/// <summary>Script pieces: the new player's daily reward and card moves.</summary>
public static class Play {
    /// <summary>Waits for the daily reward dialog, picks the first card and closes it, then the campaign's summary.</summary>
    public const string TakeReward = "wait 3\nclick DrawRewardCard/Card1/Back\nwait 6\nclick DrawRewardCard/Button\nwait 1"
        + "\nclick ActivitySummary(Clone)/Close\nwait 1";

    /// <summary>Preset deal 0 won: every pair up to the one that takes the last stock card ...</summary>
    public const string ToLastStockCard = "KC JS-2C 10C-3C 5C-8H JC-2H AS-QH 8S-5D 3H-10D KD 4H-9D D 6H-7H KH D D D 7C-6S D "
        + "2S-JD AC-QD D D D D 4C-9H 5H-8C 7D-6C JH-2D QC-AD QS-AH 10H-3D";

    /// <summary>... and the rest of the pyramid.</summary>
    public const string ToWin = "9S-4S 5S-8D 7S-6D 4D-9C 3S-10S KS";

    /// <summary>"KC" taps a card, "JS-2C" drags one onto another, "D" draws; each followed by two seconds.</summary>
    public static string Moves(string moves) {
        return string.Join("\n", moves.Split(' ').Select(m => (m == "D" ? "click ButtonDraw"
            : m.Contains('-') ? "drag sprite:" + m.Replace("-", " sprite:") : "tap sprite:" + m) + "\nwait 2"));
    }

    public static string Repeat(string commands, int times) {
        return string.Join("\n", Enumerable.Repeat(commands, times));
    }
}
