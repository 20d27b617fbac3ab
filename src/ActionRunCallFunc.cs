using System.Collections;
using UnityEngine;

/// <summary>
/// Calls a function once and completes in the same frame.
/// </summary>
public class ActionRunCallFunc : ActionRun {
    public delegate void CallFunc();

    private CallFunc mFunc;

    public ActionRunCallFunc(MonoBehaviour host, CallFunc func) : base(host) {
        this.mFunc = func;
    }

    protected override IEnumerator Perform() {
        this.mFunc();
        yield break;
    }
}
