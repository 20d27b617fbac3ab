using UnityEngine;

/// <summary>
/// Throws a transform from where it is: its world position follows p + v·t + a·t²/2 for the
/// duration.
/// </summary>
public class ActionRunThrow : ActionRunInterval {
    private Transform mTarget;
    private Vector3 mVelocity;
    private Vector3 mAcceleration;
    private Vector3 mStart;

    public ActionRunThrow(MonoBehaviour host, Transform target, Vector3 initialVelocity, Vector3 acceleration, float duration) : base(host, duration) {
        this.mTarget = target;
        this.mVelocity = initialVelocity;
        this.mAcceleration = acceleration;
    }

    protected override void OnBegin() {
        this.mStart = this.mTarget.position;
    }

    protected override void OnProgress(float progress) {
        float t = progress * this.duration;
        this.mTarget.position = this.mStart + this.mVelocity * t + this.mAcceleration * (0.5f * t * t);
    }
}
