/*
 * Shows a theme download as a dialog with a spinning image and a percentage label. Start launches
 * the download, and its progress callback keeps the label up to date. On completion the owner's
 * onTaskComplete receives the dialog and task, then the dialog closes. The task field holds the
 * running download, so AnimateDismiss cancels it only while it is unfinished.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogDownloadProgressController : DialogController
{
    [SerializeField]
    private RawImage imgProgress;

    [SerializeField]
    private Text textProgress;

    public ThemeBean themeBean { get; set; }
    public Action<DialogDownloadProgressController, WWWExecutor.Task> onTaskComplete { get; set; }

    private WWWExecutor.Task task;

    protected override void Start()
    {
        task = AssetBundleUtils.DownloadThemeAsset(themeBean, (float percent) => {
            // The fraction is floored to a whole percent, so 0.456 shows as "45%".
            UpdateProgressPercentage(Mathf.FloorToInt(percent * 100));
        }, OnTaskComplete);
        UpdateProgressPercentage(0);

        ActionRunRotateBy actionRotateByDeg = new ActionRunRotateBy(this, imgProgress.transform, new Vector3(0, 0, -90), 0.5f);
        ActionRunRepeat repeatRotate = new ActionRunRepeat(this, actionRotateByDeg, -1);
        repeatRotate.Run();
        
        base.Start();
    }

    private void UpdateProgressPercentage(int percent)
    {
        textProgress.text = percent + "%";
    }

    private void OnTaskComplete()
    {
        if(onTaskComplete != null)
        {
            onTaskComplete(this, task);
        }
        // Cleared so that a later AnimateDismiss does not try to cancel a download that already
        // finished.
        task = null;
        Dismiss();
    }

    public void OnClickCancel()
    {
        AnimateDismiss();
    }

    protected override void AnimateDismiss()
    {
        if(task != null)
        {
            WWWExecutor.Instance.CancelTask(task);
        }
        base.AnimateDismiss();
    }
}
