using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A long text in a scroll view with two buttons. The callbacks decide whether the dialog closes;
/// a button without a callback just closes it.
/// </summary>
public class DialogScrollTextController : DialogController {

    [SerializeField]
    private Text textContent;

    public Action leftCallback { get; set; }
    public Action rightCallback { get; set; }

    public string content {
        set { this.textContent.text = value; }
    }

    public void OnClickLeft() {
        Run(this.leftCallback);
    }

    public void OnClickRight() {
        Run(this.rightCallback);
    }

    private void Run(Action callback) {
        if (callback != null) {
            callback();
        } else {
            Dismiss();
        }
    }
}
