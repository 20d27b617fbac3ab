using System.Collections;
using UnityEngine;

/// <summary>
/// An action that lasts a given time: each frame it advances by Time.deltaTime and reports the
/// progress from 0 to 1. A zero duration reports 1 at once.
/// </summary>
public abstract class ActionRunInterval : ActionRun {
    protected float duration;

    public ActionRunInterval(MonoBehaviour host, float duration) : base(host) {
        this.duration = duration;
    }

    protected override IEnumerator Perform() {
        this.OnBegin();
        float elapsed = 0f;
        while (elapsed < this.duration) {
            yield return null;
            elapsed += Time.deltaTime;
            this.OnProgress(Mathf.Min(elapsed / this.duration, 1f));
        }
        if (this.duration <= 0f) {
            this.OnProgress(1f);
        }
    }

    /// <summary>
    /// Takes the starting values, at the start of each run.
    /// </summary>
    protected virtual void OnBegin() {
    }

    protected virtual void OnProgress(float progress) {
    }
}
