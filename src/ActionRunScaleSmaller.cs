using UnityEngine;

/// <summary>
/// One step of a spinning shrink: over the duration the transform turns by the given Euler angles
/// while its scale drops to STEP_FACTOR of what it was (or grows by the inverse when isGrow).
/// Repeated, it spins a card away to nothing.
/// </summary>
public class ActionRunScaleSmaller : ActionRunInterval {
    private const float STEP_FACTOR = 0.75f;

    private Transform mTarget;
    private Vector3 mDeltaEuler;
    private float mFactor;
    private Vector3 mStartScale;
    private Vector3 mStartEuler;

    public ActionRunScaleSmaller(MonoBehaviour host, Transform target, Vector3 v, float duration, bool isGrow) : base(host, duration) {
        this.mTarget = target;
        this.mDeltaEuler = v;
        this.mFactor = isGrow ? 1f / STEP_FACTOR : STEP_FACTOR;
    }

    protected override void OnBegin() {
        this.mStartScale = this.mTarget.localScale;
        this.mStartEuler = this.mTarget.localEulerAngles;
    }

    protected override void OnProgress(float progress) {
        this.mTarget.localScale = this.mStartScale * Mathf.Lerp(1f, this.mFactor, progress);
        this.mTarget.localEulerAngles = this.mStartEuler + this.mDeltaEuler * progress;
    }
}
