using System;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Loads theme bundles and downloads remote ones. Downloaded ids are listed in a manifest file kept
/// beside the downloaded bundles.
/// </summary>
public class AssetBundleUtils {

    private static Dictionary<string, AssetBundle> sLoadedBundles = new Dictionary<string, AssetBundle>();

    static string manifestPath {
        get {
            return Path.Combine(Application.persistentDataPath, ThemePathUtils.THEME_DIR, "manifest.json");
        }
    }

    /// <summary>
    /// Unity refuses to load the same bundle file twice, so each loaded bundle is kept and handed
    /// out again. A missing file gives null and is not remembered, so it loads once downloaded.
    /// </summary>
    public static AssetBundle LoadFromLocalFile(string path) {
        AssetBundle bundle;
        if (!sLoadedBundles.TryGetValue(path, out bundle)) {
            bundle = AssetBundle.LoadFromFile(path);
            if (bundle != null) {
                sLoadedBundles[path] = bundle;
            }
        }
        return bundle;
    }

    /// <summary>
    /// The ids (strings) of every downloaded bundle, whatever its type.
    /// </summary>
    public static JSONArray GetDownloadedAssetArr() {
        string path = manifestPath;
        return JSON.Parse(File.Exists(path) ? File.ReadAllText(path) : "[]").AsArray;
    }

    /// <summary>
    /// Downloads the bean's bundle to its local path. onComplete runs when the download ends,
    /// whether it succeeded or not; only a successful one is added to the manifest.
    /// </summary>
    public static WWWExecutor.Task DownloadThemeAsset(ThemeBean bean, Action<float> onProgress, Action onComplete) {
        string id = bean.id + string.Empty;
        DownloadTask task = new DownloadTask(bean.downUrl, ThemePathUtils.GetBundlePath(id), onProgress, delegate(int responseCode, string error) {
            if (responseCode == 200) {
                AddToManifest(id);
            } else {
                Debug.Log("[AssetBundleUtils] -> download of " + id + " failed: " + responseCode + " " + error);
            }
            if (onComplete != null) {
                onComplete();
            }
        });
        task.Start();
        return task;
    }

    static void AddToManifest(string id) {
        JSONArray assetArr = GetDownloadedAssetArr();
        for (int i = 0; i < assetArr.Count; i++) {
            if (assetArr[i].Value == id) {
                return;
            }
        }
        assetArr.Add(id);
        File.WriteAllText(manifestPath, assetArr.ToString());
    }
}
