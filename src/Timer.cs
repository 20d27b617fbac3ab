using System;
using UnityEngine;

/// <summary>
/// The game clock. It advances by the frame times injected into it, only while started, and
/// reports each change of the whole second through onSecChanged.
/// </summary>
public class Timer {
    public float elapsedTime { get; set; }

    public Action<Timer> onSecChanged { get; set; }

    private bool mStarted;

    public void InjectTimeDelta(float dt) {
        if (!this.mStarted) {
            return;
        }
        int secs = Mathf.FloorToInt(this.elapsedTime);
        this.elapsedTime += dt;
        if (Mathf.FloorToInt(this.elapsedTime) != secs && this.onSecChanged != null) {
            this.onSecChanged(this);
        }
    }

    public void ResetTimer(float secs) {
        this.elapsedTime = secs;
    }

    public void StartTimer() {
        this.mStarted = true;
    }

    public void StopTimer() {
        this.mStarted = false;
    }
}
