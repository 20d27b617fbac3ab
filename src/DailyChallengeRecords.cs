using System.Collections.Generic;

/// <summary>
/// The days whose daily challenge the player has won. Kept in Prefs under "daily_challenge_records"
/// as yyyyMMdd numbers joined by commas; OutputToPrefs writes it back, and the caller saves Prefs.
/// </summary>
public class DailyChallengeRecords {
    private const string KEY_RECORDS = "daily_challenge_records";

    private static DailyChallengeRecords sInstance;

    private SortedSet<int> mDays = new SortedSet<int>();

    private DailyChallengeRecords() {
        string saved = Prefs.Instance.GetString(KEY_RECORDS);
        if (saved == string.Empty) {
            return;
        }
        foreach (string day in saved.Split(',')) {
            this.mDays.Add(int.Parse(day));
        }
    }

    public static DailyChallengeRecords Instance {
        get {
            if (sInstance == null) {
                sInstance = new DailyChallengeRecords();
            }
            return sInstance;
        }
    }

    public void AddRecord(int year, int month, int day) {
        this.mDays.Add(ToKey(year, month, day));
    }

    public bool HasRecord(int year, int month, int day) {
        return this.mDays.Contains(ToKey(year, month, day));
    }

    public void OutputToPrefs() {
        List<string> days = new List<string>();
        foreach (int day in this.mDays) {
            days.Add(day.ToString());
        }
        Prefs.Instance.SetString(KEY_RECORDS, string.Join(",", days.ToArray()));
    }

    private static int ToKey(int year, int month, int day) {
        return year * 10000 + month * 100 + day;
    }
}
