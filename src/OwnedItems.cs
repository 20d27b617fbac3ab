using System.Collections.Generic;

/// <summary>
/// How many of each item (theme, backdrop, card face or back, by item id) the player owns. Kept in
/// Prefs under "owned_items" as "id:count" pairs joined by commas; OutputToPrefs writes it back, and
/// the caller saves Prefs.
/// </summary>
public class OwnedItems {
    private const string KEY_OWNED_ITEMS = "owned_items";

    private static OwnedItems sInstance;

    private Dictionary<int, int> mCounts = new Dictionary<int, int>();

    private OwnedItems() {
        string saved = Prefs.Instance.GetString(KEY_OWNED_ITEMS);
        if (saved == string.Empty) {
            return;
        }
        foreach (string pair in saved.Split(',')) {
            string[] parts = pair.Split(':');
            this.mCounts[int.Parse(parts[0])] = int.Parse(parts[1]);
        }
    }

    public static OwnedItems GetInstance() {
        if (sInstance == null) {
            sInstance = new OwnedItems();
        }
        return sInstance;
    }

    public int GetOwnedCount(int itemId) {
        int count;
        return this.mCounts.TryGetValue(itemId, out count) ? count : 0;
    }

    public void SetOwnedCount(int itemId, int count) {
        this.mCounts[itemId] = count;
    }

    public void OutputToPrefs() {
        List<string> pairs = new List<string>();
        foreach (KeyValuePair<int, int> item in this.mCounts) {
            pairs.Add(item.Key + ":" + item.Value);
        }
        Prefs.Instance.SetString(KEY_OWNED_ITEMS, string.Join(",", pairs.ToArray()));
    }
}
