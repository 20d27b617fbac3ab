using UnityEngine;

/// <summary>
/// Turns a transform by the given Euler angles (degrees) over the duration.
/// </summary>
public class ActionRunRotateBy : ActionRunInterval {
    private Transform mTarget;
    private Vector3 mDelta;
    private Vector3 mStart;

    public ActionRunRotateBy(MonoBehaviour host, Transform target, Vector3 deltaEuler, float duration) : base(host, duration) {
        this.mTarget = target;
        this.mDelta = deltaEuler;
    }

    protected override void OnBegin() {
        this.mStart = this.mTarget.localEulerAngles;
    }

    protected override void OnProgress(float progress) {
        this.mTarget.localEulerAngles = this.mStart + this.mDelta * progress;
    }
}
