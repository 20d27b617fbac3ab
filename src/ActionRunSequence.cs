using System.Collections;
using UnityEngine;

/// <summary>
/// Runs its actions one after another; the next starts in the frame the previous one ends.
/// </summary>
public class ActionRunSequence : ActionRun {
    private ActionRun[] mActions;

    public ActionRunSequence(MonoBehaviour host, params ActionRun[] actions) : base(host) {
        this.mActions = actions;
    }

    protected override IEnumerator Perform() {
        int run = this.runId;
        foreach (ActionRun action in this.mActions) {
            IEnumerator steps = action.Begin();
            while (steps.MoveNext()) {
                yield return null;
            }
            // A child's callback may have stopped this sequence.
            if (run != this.runId) {
                yield break;
            }
        }
    }

    protected override void OnStop() {
        foreach (ActionRun action in this.mActions) {
            action.Stop();
        }
    }
}
