/*
 * Shows a confirmation dialog for a wild card or a stockpile refill. Start picks the message and
 * the single visible button from type. The OK handler either acts on the game at once and
 * dismisses, or registers OnRewardedVideoCallback with AdManager and shows a rewarded video; a
 * Finished callback then applies the reward. Start suspends the game view's auto hint, and
 * OnDestroy restarts its countdown and removes the rewarded video listener, so type, stickCount
 * and game must be set before Start runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogUseMagicController : DialogController {

    public enum Type {
        HintWatchVideoAndUseMagicStick,
        HintUseMagicStick,
        UserClickUsable,
        UserClickVideoUsable,
        WingBoxWatchVideoAndGetMagicStick,
        HintUseRefill,
        HintWatchVideoAndUseRefill
    }

    /// <summary>
    /// Chooses the message, which button is visible, and what OnClickButtonOK and the video
    /// callback do.
    /// </summary>
    public Type type;

    public System.Action onVideoFinished { get; set; }

    /// <summary>
    /// Written to _textCount only once, in Start, so later changes are not displayed.
    /// </summary>
    public int stickCount = 0;
    [SerializeField]
    private Text _textCount = null;
    [SerializeField]
    private Text _textMessage = null;
    [SerializeField]
    private Button btnOk = null;
    [SerializeField]
    private Button btnPlayRewardVideo = null;

    public Game game;

    protected override void Start() {

        this._textCount.text = stickCount.ToString();

        Text message = this._textMessage;
        // Exactly one of the two buttons ends up active for each type. The types that show
        // btnPlayRewardVideo are the same four that OnClickButtonOK sends to a rewarded video, so
        // keep both lists in step when adding a type.
        switch (type) {
            case Type.HintWatchVideoAndUseMagicStick:
                message.text = "NO USEFUL MOVE DETECTED. WATCH A SHORT VIDEO TO GET A FREE WILD CARD.";
                this.btnPlayRewardVideo.gameObject.SetActive(true);
                this.btnOk.gameObject.SetActive(false);
                break;
            case Type.HintUseMagicStick:
                message.text = "NO USEFUL MOVE DETECTED. DO YOU WANT TO USE THE WILD CARD?";
                this.btnPlayRewardVideo.gameObject.SetActive(false);
                this.btnOk.gameObject.SetActive(true);
                break;
            case Type.UserClickUsable:
                message.text = "USE WILD CARD TO CLEAR ANY UNCOVERED CARD. USE IT NOW?";
                this.btnPlayRewardVideo.gameObject.SetActive(false);
                this.btnOk.gameObject.SetActive(true);
                break;
            case Type.UserClickVideoUsable:
            case Type.WingBoxWatchVideoAndGetMagicStick:
                message.text = "WATCH A SHORT VIDEO TO GET A FREE WILD CARD.";
                this.btnPlayRewardVideo.gameObject.SetActive(true);
                this.btnOk.gameObject.SetActive(false);
                break;
            case Type.HintUseRefill:
                message.text = "REFILL THE STOCKPILE";
                this.btnPlayRewardVideo.gameObject.SetActive(false);
                this.btnOk.gameObject.SetActive(true);
                break;
            case Type.HintWatchVideoAndUseRefill:
                message.text = "NO USEFUL MOVE DETECTED. WATCH A SHORT VIDEO TO REFILL THE STOCKPILE.";
                this.btnPlayRewardVideo.gameObject.SetActive(true);
                this.btnOk.gameObject.SetActive(false);
                break;
        }

        // Auto hints are held off while the dialog is open; OnDestroy restarts the countdown.
        game.gameView.CancelAutoHint();

        base.Start();
    }

    protected override void OnDestroy() {

        game.gameView.CountDownAutoHint();
        AdManager.GetInstance().RemoveRewardedVideoListener();

        base.OnDestroy();
    }

    /// <summary>
    /// Handles both buttons: video types start a rewarded video, the rest use a wild card or refill at once.
    /// </summary>
    public void OnClickButtonOK() {

        // The refill types refill the stockpile (entrance 2, as in DialogUseRefillController)
        // instead of using a wild card.
        if (type == Type.UserClickVideoUsable || type == Type.HintWatchVideoAndUseMagicStick || type == Type.WingBoxWatchVideoAndGetMagicStick || type == Type.HintWatchVideoAndUseRefill) {
            // OnDestroy calls RemoveRewardedVideoListener to detach this callback.
            AdManager.GetInstance().AddRewardedVideoListener(this.OnRewardedVideoCallback);
            // The argument follows type: WingBoxWatchVideoAndGetMagicStick passes 4,
            // HintWatchVideoAndUseRefill passes 2, and the other two video types pass 1.
            AdManager.GetInstance().ShowRewardedVideo(
                    type == Type.WingBoxWatchVideoAndGetMagicStick ? 4 : type == Type.HintWatchVideoAndUseRefill ? 2 : 1
            );
        }
        else if (type == Type.HintUseRefill) {
            this.game.UseRefill();
            this.Dismiss();
        }
        else {
            this.game.UseMagicStick2();
            this.Dismiss();
        }
    }

    private void OnRewardedVideoCallback(AdManager.RewardedVideoState state, int arg1, int arg2, string extra) {
        // Any state other than Finished returns without a reward and leaves the dialog open.
        if (state != AdManager.RewardedVideoState.Finished) {
            return;
        }

        // The wing box path runs the caller's onVideoFinished, then grants a stick with true and
        // does not use it.
        if (type == Type.WingBoxWatchVideoAndGetMagicStick) {

            if (onVideoFinished != null) {
                onVideoFinished();
            }

            this.game.GainMagicStick(true);
        }
        else if (type == Type.HintWatchVideoAndUseRefill) {
            this.game.UseRefill();
        }
        else {

            // HintWatchVideoAndUseMagicStick and UserClickVideoUsable grant a stick, use it at
            // once, then raise magicStickCount by one.
            this.game.GainMagicStick(false);
            this.game.UseMagicStick2();
            this.game.magicStickCount++;
        }

        this.Dismiss();
    }

    public void OnClickButtonCancel() {

        // Cancel applies nothing; it only restarts the auto hint countdown and closes.
        game.gameView.CountDownAutoHint();

        this.Dismiss();
    }
}
