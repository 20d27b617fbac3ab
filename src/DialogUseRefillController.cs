/*
 * Shows a stockpile refill dialog, set up by type in Start with one message and one visible button
 * per type. Confirming either refills at once or shows a rewarded video, and a Finished callback
 * applies the reward. Both paths then clear the can_use_refill and new_user_first_game
 * preferences. Start suspends auto hints, and OnDestroy restarts their countdown and removes the
 * rewarded video listener.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogUseRefillController : DialogController {

    public enum Type {
        DeadHintWatchVideo,
        HintWatchVideoAndUseRefill,
        UserClickUsable,
        UserClickVideoUsable,
        WingBoxWatchVideoAndGetMagicStick,
    }

    public Type type;

    public System.Action onVideoFinished { get; set; }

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
        // btnPlayRewardVideo shows for the same three types that OnClickButtonOK sends to a video.
        // btnOk shows for UserClickUsable and DeadHintWatchVideo, which refill at once.
        switch (type) {
            case Type.UserClickUsable:
                message.text = "NO STOCK RUNS. WOULD YOU LIKE TO REFILL THE STOCKPILE?";
                this.btnPlayRewardVideo.gameObject.SetActive(false);
                this.btnOk.gameObject.SetActive(true);
                break;
            case Type.UserClickVideoUsable:
            case Type.WingBoxWatchVideoAndGetMagicStick:
                message.text = "WATCH A SHORT VIDEO TO REFILL THE STOCKPILE.";
                this.btnPlayRewardVideo.gameObject.SetActive(true);
                this.btnOk.gameObject.SetActive(false);
                break;
            case Type.DeadHintWatchVideo:
                message.text = "NO USEFUL MOVE DETECTED. DO YOU WANT TO REFILL THE STOCKPILE?";
                this.btnPlayRewardVideo.gameObject.SetActive(false);
                this.btnOk.gameObject.SetActive(true);
                break;
            case Type.HintWatchVideoAndUseRefill:
                message.text = "NO USEFUL MOVE DETECTED. WATCH A SHORT VIDEO TO REFILL THE STOCKPILE.";
                this.btnPlayRewardVideo.gameObject.SetActive(true);
                this.btnOk.gameObject.SetActive(false);
                break;
        }

        game.gameView.CancelAutoHint();

        base.Start();
    }

    protected override void OnDestroy() {

        game.gameView.CountDownAutoHint();
        AdManager.GetInstance().RemoveRewardedVideoListener();

        base.OnDestroy();
    }

    public void OnClickButtonOK() {

        // Every video type passes 2 to ShowRewardedVideo, while the wild card dialog varies this
        // by type.
        if (type == Type.UserClickVideoUsable || type == Type.HintWatchVideoAndUseRefill || type == Type.WingBoxWatchVideoAndGetMagicStick) {
            AdManager.GetInstance().AddRewardedVideoListener(this.OnRewardedVideoCallback);
            AdManager.GetInstance().ShowRewardedVideo(2);
        }
        else {
            // Direct path for UserClickUsable and DeadHintWatchVideo; the preference writes still
            // run after Dismiss because the method continues.
            this.game.UseRefill();
            Dismiss();

            Prefs.Instance.SetBool("can_use_refill", false);
            Prefs.Instance.SetBool("new_user_first_game", false);
        }
    }

    private void OnRewardedVideoCallback(AdManager.RewardedVideoState state, int arg1, int arg2, string extra) {
        if (state != AdManager.RewardedVideoState.Finished)
        {
            return;
        }

        // WingBoxWatchVideoAndGetMagicStick grants a magic stick here rather than a refill, after
        // invoking onVideoFinished.
        if (type == Type.WingBoxWatchVideoAndGetMagicStick)
        {
            if (onVideoFinished != null)
            {
                onVideoFinished();
            }

            this.game.GainMagicStick(true);
        }
        else
        {
            this.game.UseRefill();
        }

        this.Dismiss();

        // The flags are cleared on the video path too, so both end false whichever path applied
        // the reward.
        Prefs.Instance.SetBool("can_use_refill", false); 
        Prefs.Instance.SetBool("new_user_first_game", false);
    }

    public void OnClickButtonCancel() {
        // Cancel leaves both preferences untouched.
        game.gameView.CountDownAutoHint();
        this.Dismiss();
    }
}
