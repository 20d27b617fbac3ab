/*
 * Sends the typed redeem code to the host app and shows a requesting dialog meanwhile. The host
 * answers through HandleRedeemCodeResult, which closes that dialog and then either grants and
 * shows the reward or shows the error text.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogInputRedeemCode : DialogController
{
  [SerializeField]
  private InputField inputField;

  [SerializeField]
  private Text m_errorMsg;

  private DialogController dialogRequest = null;

  public void OnClickButtonOk()
  {
    string redeemCode = inputField.text;

    GameObject prefab = DialogManager.Instance.LoadDialog("DialogRequesting");
    dialogRequest = DialogManager.Instance.ShowDialog(prefab);

    // execute code async in android runtime
    AppUtils.SendHostMessage(4104, 0, 0, redeemCode);
  }

  public void HandleRedeemCodeResult(string str)
  {
    // Only messages with code 4298 are handled; any other leaves the requesting dialog open.
    Message msg = Message.Obtain(str);

    if (msg.what == 4298)
    {
      dialogRequest.Dismiss();
      dialogRequest = null;

      bool success = msg.arg1 == 1;
      if (success)
      {
        // 成功后逻辑

        RedeemType type = (RedeemType)System.Enum.Parse(typeof(RedeemType), msg.extra);
        GrantReward(type, msg.arg2);
      }
      else
      {
        m_errorMsg.text = msg.extra;
      }
    }
  }

  private void GrantReward(RedeemType type, int value)
  {
    if (type == RedeemType.COIN)
    {
      ResourceController.GetInstance().GainCoins(value, 3);
    }
    else
    {
      // Any type other than COIN sets an owned count of 1 for value and saves Prefs.
      OwnedItems.GetInstance().SetOwnedCount(value, 1);
      OwnedItems.GetInstance().OutputToPrefs();
      Prefs.Instance.Save();
    }
    Dismiss();

    DialogReward.Show(type, value+"");
  }
}
