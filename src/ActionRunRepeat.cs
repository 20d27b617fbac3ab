using System.Collections;
using UnityEngine;

/// <summary>
/// Runs one action the given number of times in a row; -1 repeats it until stopped.
/// </summary>
public class ActionRunRepeat : ActionRun {
    private ActionRun mAction;
    private int mTimes;

    public ActionRunRepeat(MonoBehaviour host, ActionRun action, int times) : base(host) {
        this.mAction = action;
        this.mTimes = times;
    }

    protected override IEnumerator Perform() {
        int run = this.runId;
        for (int i = 0; this.mTimes < 0 || i < this.mTimes; i++) {
            IEnumerator steps = this.mAction.Begin();
            while (steps.MoveNext()) {
                yield return null;
            }
            if (run != this.runId) {
                yield break;
            }
        }
    }

    protected override void OnStop() {
        this.mAction.Stop();
    }
}
