/// <summary>
/// The coin wallet. The balance is kept in Prefs under "coins".
/// </summary>
public class ResourceController {
    private const string KEY_COINS = "coins";

    private static ResourceController sInstance;

    public static ResourceController GetInstance() {
        if (sInstance == null) {
            sInstance = new ResourceController();
        }
        return sInstance;
    }

    public int coins {
        get { return Prefs.Instance.GetInt(KEY_COINS); }
    }

    /// <summary>
    /// Adds coins quietly; sourceTab is one of StatCode.TAB_COINS_CHANGE_*.
    /// </summary>
    public void GainCoins(int amount, int sourceTab) {
        this.GainCoins(amount, false, sourceTab);
    }

    /// <summary>
    /// Adds coins, saves the balance and reports the change; showDialog also tells the player with
    /// DialogGotCoins.
    /// </summary>
    public void GainCoins(int amount, bool showDialog, int sourceTab) {
        Prefs.Instance.SetInt(KEY_COINS, this.coins + amount);
        Prefs.Instance.Save();
        AppUtils.Upload101WithTab(StatCode.COINS_BALANCE_CHANGE_SRC, amount + string.Empty, sourceTab);
        AppUtils.Upload101WithTab(StatCode.COINS_BALANCE_CHANGE_DST, this.coins + string.Empty, sourceTab);
        if (showDialog) {
            DialogGotCoinsController dialog = DialogManager.Instance.ShowDialog(
                DialogManager.Instance.LoadDialog("DialogGotCoins")) as DialogGotCoinsController;
            dialog.coinsCount = amount;
        }
    }
}
