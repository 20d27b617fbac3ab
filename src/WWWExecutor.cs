using System.Collections;
using UnityEngine;

/// <summary>
/// Runs WWW loads as coroutines on one object that survives scene loads, reports their progress
/// and hands each finished loader to its task.
/// </summary>
public class WWWExecutor : MonoBehaviour {

    public interface Task {
        string url { get; }
        bool isCancelled { get; set; }
        void OnProgressChange(float progress);
        void OnTaskComplete(WWW loader);
    }

    private static WWWExecutor sInstance;
    public static WWWExecutor Instance {
        get {
            if (sInstance == null) {
                GameObject go = new GameObject("WWWExecutor");
                sInstance = go.AddComponent<WWWExecutor>();
                DontDestroyOnLoad(go);
            }
            return sInstance;
        }
    }

    public void AddTask(Task task) {
        StartCoroutine(Execute(task));
    }

    /// <summary>
    /// A cancelled task gets no further calls; its load is dropped on the next frame.
    /// </summary>
    public void CancelTask(Task task) {
        task.isCancelled = true;
    }

    IEnumerator Execute(Task task) {
        WWW loader = new WWW(task.url);
        // The first wait comes before any check, so a task never completes inside AddTask.
        do {
            yield return null;
            if (task.isCancelled) {
                loader.Dispose();
                yield break;
            }
            task.OnProgressChange(loader.progress);
        } while (!loader.isDone);
        task.OnTaskComplete(loader);
        loader.Dispose();
    }
}
