/*
 * Moves a transform's world position to a fixed destination. The start is the position when each
 * run begins, and the interpolator computes each axis from the progress that ActionRunInterval
 * reports.
 */
using UnityEngine;

/// <summary>
/// Moves a transform to a world position over the duration, linearly unless another interpolator
/// is set.
/// </summary>
public class ActionRunMoveTo : ActionRunInterval {
    public delegate float Interpolator(float start, float end, float t);

    /// <summary>
    /// Called once per axis every frame with start, end and progress from 0 to 1. For example, Lerp
    /// from x 0 to x 2 at progress 0.25 gives x 0.5.
    /// </summary>
    public Interpolator interpolator { get; set; }

    public Component targetComponent { get { return this.mTarget; } }

    private Transform mTarget;
    private Vector3 mDest;
    private Vector3 mStart;

    public ActionRunMoveTo(MonoBehaviour host, Transform target, Vector3 worldDest, float duration) : base(host, duration) {
        this.mTarget = target;
        this.mDest = worldDest;
        this.interpolator = Mathf.Lerp;
    }

    protected override void OnBegin() {
        this.mStart = this.mTarget.position;
    }

    protected override void OnProgress(float progress) {
        this.mTarget.position = new Vector3(
            this.interpolator(this.mStart.x, this.mDest.x, progress),
            this.interpolator(this.mStart.y, this.mDest.y, progress),
            this.interpolator(this.mStart.z, this.mDest.z, progress));
    }
}
