/*
 * Coin shop dialog. Each pack button starts a purchase of a fixed product index and uploads a
 * pay-click event with a number that differs per button; for example, the big pack buys product 2
 * and reports 6.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogCoinsController : DialogController {

    [SerializeField]
    Text txtPackOne;

    public void OnClickBigPack()
    {
        IapManager.Purchase(2);
        AppUtils.Upload101("solitaire_pay_click", string.Empty, "2", 6, false);
    }

    public void OnClickPackOne()
    {
        IapManager.Purchase(3);
        AppUtils.Upload101("solitaire_pay_click", string.Empty, "2", 2, false);
    }

    public void OnClickPackTwo()
    {
        IapManager.Purchase(4);
        AppUtils.Upload101("solitaire_pay_click", string.Empty, "2", 3, false);
    }

    public void OnClickPackThree()
    {
        IapManager.Purchase(5);
        AppUtils.Upload101("solitaire_pay_click", string.Empty, "2", 4, false);
    }

    public void OnClickPackFour()
    {
        IapManager.Purchase(1);
        AppUtils.Upload101("solitaire_pay_click", string.Empty, "2", 5, false);
    }

    public static void Show()
    {
        // Once product 2 has been purchased, the coins dialog is shown; before that, the big-pack
        // dialog is shown instead.
        string resName = IapManager.IsPurchased(2) ? "DialogCoins" : "DialogBigPack";
        GameObject dialogGo = DialogManager.Instance.LoadDialog(resName);
        DialogCoinsController dialogController = DialogManager.Instance.ShowDialog(dialogGo) as DialogCoinsController;
    }

}
