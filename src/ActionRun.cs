using System.Collections;
using UnityEngine;

/// <summary>
/// An action that runs over frames as a coroutine on its host: a tween, a wait, a call, or a group
/// of other actions. Run fires startCallback, performs the action and then fires doneCallback (the
/// one set at that moment). Stop cancels it, and any child it is running, without doneCallback.
/// An action can be run again; running it while it runs restarts it.
/// </summary>
public abstract class ActionRun {
    public delegate void StartCallback(ActionRun action);
    public delegate void DoneCallback(ActionRun action);

    public StartCallback startCallback { get; set; }
    public DoneCallback doneCallback { get; set; }

    public bool isRunning { get; private set; }

    protected MonoBehaviour host;

    /// <summary>
    /// Counts the runs; a step of an older, stopped run sees a different number and ends.
    /// </summary>
    protected int runId { get; private set; }

    private Coroutine mCoroutine;

    public ActionRun(MonoBehaviour host) {
        this.host = host;
    }

    public void Run() {
        IEnumerator routine = this.Begin();
        int run = this.runId;
        Coroutine coroutine = this.host.StartCoroutine(routine);
        // A run that ended (or was restarted) inside StartCoroutine has nothing left to stop.
        if (this.isRunning && run == this.runId) {
            this.mCoroutine = coroutine;
        }
    }

    public void Stop() {
        if (!this.isRunning) {
            return;
        }
        this.isRunning = false;
        this.runId++;
        if (this.mCoroutine != null) {
            this.host.StopCoroutine(this.mCoroutine);
            this.mCoroutine = null;
        }
        this.OnStop();
    }

    /// <summary>
    /// Starts a new run and returns its steps, one a frame. Run hands them to the host; a group
    /// action drives its children's steps inside its own coroutine.
    /// </summary>
    internal IEnumerator Begin() {
        this.Stop();
        this.isRunning = true;
        this.runId++;
        return this.Execute(this.runId);
    }

    private IEnumerator Execute(int run) {
        if (this.startCallback != null) {
            this.startCallback(this);
        }
        IEnumerator steps = this.Perform();
        // A callback inside a step may stop or restart this action.
        while (run == this.runId && steps.MoveNext() && run == this.runId) {
            yield return null;
        }
        if (run != this.runId) {
            yield break;
        }
        this.isRunning = false;
        this.mCoroutine = null;
        if (this.doneCallback != null) {
            this.doneCallback(this);
        }
    }

    /// <summary>
    /// The action itself; each yield waits for the next frame.
    /// </summary>
    protected abstract IEnumerator Perform();

    /// <summary>
    /// Called when a running action is stopped; a group stops its children here.
    /// </summary>
    protected virtual void OnStop() {
    }
}
