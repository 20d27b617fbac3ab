using UnityEngine;

/// <summary>
/// Turns a transform by the given Euler angles in the first half of the duration and back in the
/// second, as a card turned edge-on and back.
/// </summary>
public class ActionRunFlip : ActionRunInterval {
    private Transform mTarget;
    private Vector3 mAngle;
    private Vector3 mStart;

    public ActionRunFlip(MonoBehaviour host, Transform target, Vector3 angle, float duration) : base(host, duration) {
        this.mTarget = target;
        this.mAngle = angle;
    }

    protected override void OnBegin() {
        this.mStart = this.mTarget.localEulerAngles;
    }

    protected override void OnProgress(float progress) {
        float turn = progress < 0.5f ? progress * 2f : 2f - progress * 2f;
        this.mTarget.localEulerAngles = this.mStart + this.mAngle * turn;
    }
}
