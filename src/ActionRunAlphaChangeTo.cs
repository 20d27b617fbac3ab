using UnityEngine;

/// <summary>
/// Fades an alpha (a text, a sprite, a canvas group) to the target value over the duration.
/// </summary>
public class ActionRunAlphaChangeTo : ActionRunInterval {
    private IAlphaPropertyAccessor mAccessor;
    private float mTarget;
    private float mStart;

    public ActionRunAlphaChangeTo(MonoBehaviour host, IAlphaPropertyAccessor accessor, float targetAlpha, float duration) : base(host, duration) {
        this.mAccessor = accessor;
        this.mTarget = targetAlpha;
    }

    protected override void OnBegin() {
        this.mStart = this.mAccessor.alpha;
    }

    protected override void OnProgress(float progress) {
        this.mAccessor.alpha = Mathf.Lerp(this.mStart, this.mTarget, progress);
    }
}
