// Stands in for the store billing service (the in-app purchase bridge of the Android host).
// It never answers "purchased": every purchase ends unpaid. Only a test's own call
// (MarkPurchasedForTest) marks a product bought.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: InternalsVisibleTo("Solitaire.Tests")]

/// <summary>
/// Products by id (ads removal, the theme unlock, the big pack, coin packs 3 to 5) and store items
/// by sku. Listeners hear (product id, purchased) after each purchase attempt; the handles added
/// for a sku run when that sku is bought.
/// </summary>
public static class IapManager {

    public const int PRODUCT_ID_REMOVE_ADS = 0;
    public const int PRODUCT_ID_UNLOCK_ALL_THEME = 1;
    public const int PRODUCT_ID_UNLOCK_ALL = 2;

    private static readonly HashSet<int> sPurchased = new HashSet<int>();
    private static readonly List<Action<int, bool>> sListeners = new List<Action<int, bool>>();
    private static readonly Dictionary<string, Action<string>> sHandles = new Dictionary<string, Action<string>>();

    public static bool IsPurchased(int id) {
        return sPurchased.Contains(id);
    }

    /// <summary>
    /// The purchase flow ends unpaid: listeners hear (id, false).
    /// </summary>
    public static void Purchase(int id) {
        Debug.Log("[IapManager] purchase " + id + ": not purchased");
        Notify(id, false);
    }

    /// <summary>
    /// The purchase flow ends unpaid, so the sku's handles do not run.
    /// </summary>
    public static void Purchase(string skuid) {
        Debug.Log("[IapManager] purchase " + skuid + ": not purchased");
    }

    public static void AddPurchaseUpdateListener(Action<int, bool> listener) {
        sListeners.Add(listener);
    }

    public static void RemovePurchaseUpdateListener(Action<int, bool> listener) {
        sListeners.Remove(listener);
    }

    /// <summary>
    /// Runs once, with the sku, when that sku is bought; a later handle for the same sku replaces it.
    /// </summary>
    public static void AddHandle(string skuid, Action<string> handle) {
        sHandles[skuid] = handle;
    }

    /// <summary>
    /// Tests only: marks a product bought and tells the listeners.
    /// </summary>
    internal static void MarkPurchasedForTest(int id) {
        sPurchased.Add(id);
        Notify(id, true);
    }

    /// <summary>
    /// Tests only: a sku is bought; its pending handle runs once.
    /// </summary>
    internal static void MarkPurchasedForTest(string skuid) {
        Action<string> handle;
        if (sHandles.TryGetValue(skuid, out handle)) {
            sHandles.Remove(skuid);
            handle(skuid);
        }
    }

    private static void Notify(int id, bool purchased) {
        // A copy, since a listener may remove itself while being told.
        foreach (Action<int, bool> listener in sListeners.ToArray()) {
            listener(id, purchased);
        }
    }
}
