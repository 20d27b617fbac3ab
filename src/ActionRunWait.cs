using UnityEngine;

/// <summary>
/// Does nothing for the given seconds.
/// </summary>
public class ActionRunWait : ActionRunInterval {
    public ActionRunWait(MonoBehaviour host, float secs) : base(host, secs) {
    }
}
