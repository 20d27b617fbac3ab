/*
 * Sends the typed feedback with a thank-you host message and a stat event, but only when the text
 * is non-empty; the dialog closes either way.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogFeedBackController : DialogController
{
    [SerializeField]
    private InputField inputField;

    public void OnClickOK()
    {
        if (inputField.text.Length > 0)
        {
            AppUtils.SendHostMessage(4103, 0, 0, "Thanks for your comments.");
            AppUtils.SendFeedBack(inputField.text);
            AppUtils.Upload101WithTab("solitaire_feedback_send", string.Empty, 0);
        }
        Dismiss();
    }
}
