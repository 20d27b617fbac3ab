using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Downloads a URL to a file through WWWExecutor, so the callbacks run on the main thread. The data
/// is written to a temporary file that is then moved onto the save path, so a failed or cut
/// download never leaves a partial file there.
/// </summary>
public class DownloadTask : WWWExecutor.Task {

    protected string mSavePath;
    private string mUrl;
    private bool mIsCancelled = false;

    public Action<float> progressAction;
    /// <summary>
    /// (response code, error): 200 and null on success.
    /// </summary>
    public Action<int, string> taskCompleteAction;

    public DownloadTask(string url, string savePath, Action<float> progressAction, Action<int, string> taskCompleteAction) {
        this.mUrl = url;
        this.mSavePath = savePath;
        this.progressAction = progressAction;
        this.taskCompleteAction = taskCompleteAction;
    }

    public void Start() {
        WWWExecutor.Instance.AddTask(this);
    }

    /* WWWExecutor.Task */
    public string url {
        get {
            return this.mUrl;
        }
    }

    public bool isCancelled {
        get {
            return this.mIsCancelled;
        }
        set {
            this.mIsCancelled = value;
        }
    }

    public void OnProgressChange(float progress) {
        if (this.progressAction != null) {
            this.progressAction(progress);
        }
    }

    public void OnTaskComplete(WWW loader) {
        int responseCode = 200;
        if (!string.IsNullOrEmpty(loader.error)) {
            // WWW words an HTTP failure as "<code> <reason>"; a failure without a response has no code.
            if (!int.TryParse(loader.error.Split(' ')[0], out responseCode)) {
                responseCode = -1;
            }
        } else {
            Directory.CreateDirectory(Path.GetDirectoryName(this.mSavePath));
            string tempPath = this.mSavePath + ".tmp";
            File.WriteAllBytes(tempPath, loader.bytes);
            if (File.Exists(this.mSavePath)) {
                File.Delete(this.mSavePath);
            }
            File.Move(tempPath, this.mSavePath);
        }
        if (this.taskCompleteAction != null) {
            this.taskCompleteAction(responseCode, loader.error);
        }
    }
}
