using UnityEngine;

/// <summary>
/// Base of every dialog. DialogManager listens to onDialogEvent: it hides the layers below a
/// full-screen dialog when its show finishes, shows them again when a dismiss starts, destroys the
/// dialog when the dismiss finishes and delists it on OnDestroy. Callers configure a dialog between
/// ShowDialog and Start, so nothing is raised before Start.
/// </summary>
[RequireComponent(typeof(Canvas))]
public class DialogController : MonoBehaviour {

    public enum EventType {
        AnimateShowStart,
        AnimateShowFinish,
        AnimateDismissStart,
        AnimateDismissFinish,
        OnDestroy
    }

    public delegate void OnDialogEvent(DialogController sender, EventType etype);

    public event OnDialogEvent onDialogEvent;

    private const float SHOW_DURATION = 0.2f;
    private const float DISMISS_DURATION = 0.15f;
    private const float SHOW_START_SCALE = 0.5f;

    [SerializeField]
    private bool _backCancelable = true;
    [SerializeField]
    private bool _isTopPriority = false;
    [SerializeField]
    private bool _isFullScreen = false;

    private ActionRun mShowAction;
    private bool mDismissing;

    /// <summary>
    /// Whether the back key dismisses this dialog when it is on top.
    /// </summary>
    public virtual bool backCancelable {
        get { return this._backCancelable; }
        set { this._backCancelable = value; }
    }

    /// <summary>
    /// A top-priority dialog stays above dialogs shown after it.
    /// </summary>
    public virtual bool isTopPriority {
        get { return this._isTopPriority; }
    }

    /// <summary>
    /// A full-screen dialog hides everything below it once its show has finished.
    /// </summary>
    public virtual bool isFullScreen {
        get { return this._isFullScreen; }
    }

    protected virtual void Awake() {
        // The dialog's canvas is nested in DialogManager's; without overrideSorting the order that
        // DialogManager gives it would be ignored.
        Canvas canvas = GetComponent<Canvas>();
        canvas.overrideSorting = true;
        canvas.sortingLayerName = "Dialogs";
        // The bottom banner stays hidden while any dialog exists.
        BannerManager.GetInstance().InjectEvent(BannerManager.SourceEvent.DialogShown);
    }

    protected virtual void Start() {
        AnimateShow();
    }

    protected virtual void OnDestroy() {
        BannerManager.GetInstance().InjectEvent(BannerManager.SourceEvent.DialogHide);
        OnDialogEventImpl(EventType.OnDestroy);
    }

    /// <summary>
    /// Pops the dialog up from half size. A dialog dismissed before its Start never shows.
    /// </summary>
    protected virtual void AnimateShow() {
        if (this.mDismissing) {
            return;
        }
        OnDialogEventImpl(EventType.AnimateShowStart);
        this.transform.localScale = Vector3.one * SHOW_START_SCALE;
        this.mShowAction = new ActionRunScaleTo(this, this.transform, Vector3.one, SHOW_DURATION);
        this.mShowAction.doneCallback = (ActionRun action) => {
            OnDialogEventImpl(EventType.AnimateShowFinish);
        };
        this.mShowAction.Run();
    }

    /// <summary>
    /// Runs once, however often it is called: a running show stops without its finish event, the
    /// dialog shrinks away and AnimateDismissFinish tells DialogManager to destroy it.
    /// </summary>
    protected virtual void AnimateDismiss() {
        if (this.mDismissing) {
            return;
        }
        this.mDismissing = true;
        if (this.mShowAction != null) {
            this.mShowAction.Stop();
        }
        OnDialogEventImpl(EventType.AnimateDismissStart);
        ActionRun hide = new ActionRunScaleTo(this, this.transform, Vector3.zero, DISMISS_DURATION);
        hide.doneCallback = (ActionRun action) => {
            OnDialogEventImpl(EventType.AnimateDismissFinish);
        };
        hide.Run();
    }

    public void Dismiss() {
        AnimateDismiss();
    }

    /// <summary>
    /// Target for close buttons in the views.
    /// </summary>
    public virtual void OnClickClose() {
        Dismiss();
    }

    protected void OnDialogEventImpl(EventType etype) {
        if (onDialogEvent != null) {
            onDialogEvent(this, etype);
        }
    }
}
