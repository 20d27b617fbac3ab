/*
 * Runs every child at once inside this action's single coroutine. Each frame, each unfinished
 * child takes one step and children that end are dropped. The spawn finishes when none remain or
 * it was stopped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs its actions together and completes when the last of them ends.
/// </summary>
public class ActionRunSpawn : ActionRun {
    private List<ActionRun> mActions;

    public ActionRunSpawn(MonoBehaviour host, ActionRun[] actions) : base(host) {
        // The list is copied, so later changes to the caller's array leave this group unchanged.
        this.mActions = new List<ActionRun>(actions);
    }

    public ActionRunSpawn(MonoBehaviour host, List<ActionRun> actions) : base(host) {
        this.mActions = new List<ActionRun>(actions);
    }

    protected override IEnumerator Perform() {
        int run = this.runId;
        List<IEnumerator> running = new List<IEnumerator>();
        foreach (ActionRun action in this.mActions) {
            running.Add(action.Begin());
        }
        while (true) {
            running.RemoveAll(steps => !steps.MoveNext());
            // With no children, the spawn ends on its first step. The runId check comes after
            // stepping because a child's callback may stop this spawn.
            if (running.Count == 0 || run != this.runId) {
                yield break;
            }
            yield return null;
        }
    }

    protected override void OnStop() {
        foreach (ActionRun action in this.mActions) {
            action.Stop();
        }
    }
}
