/*
 * Tweens a transform's local scale to a fixed target, lerping each component from the scale it had
 * when the run began.
 */
using UnityEngine;

/// <summary>
/// Scales a transform to a local scale over the duration.
/// </summary>
public class ActionRunScaleTo : ActionRunInterval {
    private Transform mTarget;
    private Vector3 mDest;
    private Vector3 mStart;

    public ActionRunScaleTo(MonoBehaviour host, Transform target, Vector3 localScale, float duration) : base(host, duration) {
        this.mTarget = target;
        this.mDest = localScale;
    }

    protected override void OnBegin() {
        // Taken at each run's start, so a run that is repeated begins from the current scale.
        this.mStart = this.mTarget.localScale;
    }

    protected override void OnProgress(float progress) {
        this.mTarget.localScale = Vector3.Lerp(this.mStart, this.mDest, progress);
    }
}
