using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Settings: the toggles write the prefs the game listens to (auto_hint, left_hand_mode), and the
/// buttons open the about, feedback and consent-withdrawal dialogs on top.
/// </summary>
public class DialogSettingsController : DialogController {

    [SerializeField]
    private Toggle toggleAutoHint;
    [SerializeField]
    private Toggle toggleLeftHand;
    /// <summary>
    /// Shown only to users under GDPR.
    /// </summary>
    [SerializeField]
    private GameObject buttonCancelGDPR;

    [HideInInspector]
    public Game game;

    protected override void Start() {
        // Setting isOn fires the toggle handlers, which write back the same values.
        toggleAutoHint.isOn = Prefs.Instance.GetBool("auto_hint");
        toggleLeftHand.isOn = Prefs.Instance.GetBool("left_hand_mode");
        buttonCancelGDPR.SetActive(Prefs.Instance.GetBool("under_gdpr"));
        base.Start();
    }

    public void OnClickToggleAutoHint(bool isOn) {
        Prefs.Instance.SetBool("auto_hint", isOn);
        Prefs.Instance.Save();
    }

    public void OnClickToggleLeftHand(bool isOn) {
        Prefs.Instance.SetBool("left_hand_mode", isOn);
        Prefs.Instance.Save();
    }

    public void OnClickAboutUs() {
        ShowDialog("DialogAboutUs");
    }

    public void OnClickFeedBack() {
        ShowDialog("DialogFeedBack");
        AppUtils.Upload101WithTab("solitaire_feedback_show", string.Empty, 0);
    }

    public void OnClickCancelGDPR() {
        ShowDialog("DialogCancelGDPR");
    }

    private void ShowDialog(string name) {
        DialogManager.Instance.ShowDialog(DialogManager.Instance.LoadDialog(name));
    }
}
