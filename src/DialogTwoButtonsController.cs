using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message with two buttons. Each button runs its callback with this dialog, then dismisses it,
/// so a callback still sees the dialog before its dismiss events.
/// </summary>
public class DialogTwoButtonsController : DialogController {

    public enum ButtonColor {
        GREEN,
        YELLOW
    }

    [SerializeField]
    private Text textMessage;
    [SerializeField]
    private Text textButton1;
    [SerializeField]
    private Text textButton2;
    [SerializeField]
    private Image imageButton1;
    [SerializeField]
    private Image imageButton2;
    [SerializeField]
    private Sprite spriteGreen;
    [SerializeField]
    private Sprite spriteYellow;

    private Action<DialogController> mOnButton1;
    private Action<DialogController> mOnButton2;

    /// <summary>
    /// Opens "DialogTwoButtons". Either callback may be null; that button then only closes the dialog.
    /// </summary>
    public static DialogController Show(string message, string button1Text, ButtonColor button1Color,
            string button2Text, ButtonColor button2Color,
            Action<DialogController> onButton1, Action<DialogController> onButton2) {
        GameObject prefab = DialogManager.Instance.LoadDialog("DialogTwoButtons");
        DialogTwoButtonsController dialog = DialogManager.Instance.ShowDialog(prefab) as DialogTwoButtonsController;
        dialog.textMessage.text = message;
        dialog.textButton1.text = button1Text;
        dialog.textButton2.text = button2Text;
        dialog.imageButton1.sprite = dialog.GetSprite(button1Color);
        dialog.imageButton2.sprite = dialog.GetSprite(button2Color);
        dialog.mOnButton1 = onButton1;
        dialog.mOnButton2 = onButton2;
        return dialog;
    }

    private Sprite GetSprite(ButtonColor color) {
        return color == ButtonColor.GREEN ? this.spriteGreen : this.spriteYellow;
    }

    public void OnClickButton1() {
        if (this.mOnButton1 != null) {
            this.mOnButton1(this);
        }
        Dismiss();
    }

    public void OnClickButton2() {
        if (this.mOnButton2 != null) {
            this.mOnButton2(this);
        }
        Dismiss();
    }
}
