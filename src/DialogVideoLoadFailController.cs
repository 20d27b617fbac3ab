/// <summary>
/// Runs the optional onClickContinue callback if one is set, then dismisses the dialog.
/// </summary>
public class DialogVideoLoadFailController : DialogController {
    public System.Action onClickContinue { get; set; }

    public void OnClickContinue()
    {
        if (onClickContinue != null)
        {
            onClickContinue();
        }

        this.Dismiss();
    }
}
