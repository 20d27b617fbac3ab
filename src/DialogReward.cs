using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tells what a redeem code granted: a number of coins or a theme item.
/// </summary>
public class DialogReward : DialogController {

    [SerializeField]
    private Text textContent;

    private static readonly string[] ITEM_NAMES = { "ITEM", "BACKGROUND", "THEME", "CARD FACE", "CARD BACK" };

    /// <summary>
    /// value is the coin amount for COIN, otherwise the item id.
    /// </summary>
    public static void Show(RedeemType type, string value) {
        GameObject prefab = DialogManager.Instance.LoadDialog("DialogReward");
        DialogReward dialog = DialogManager.Instance.ShowDialog(prefab) as DialogReward;
        if (type == RedeemType.COIN) {
            dialog.textContent.text = string.Format("YOU GOT {0} COINS.", value);
        } else {
            ThemeConfigType itemType = ThemeParser.GetBean(value).type;
            dialog.textContent.text = "YOU GOT A NEW " + ITEM_NAMES[(int)itemType] + ".";
        }
    }
}
