using System.IO;
using UnityEngine;

/// <summary>
/// Where theme bundles live: built-in ones under StreamingAssets/Themes, downloaded ones under
/// persistentDataPath/Themes, each file named by the item id. Inside a bundle every asset of an
/// item sits under a folder named by its id.
/// </summary>
public class ThemePathUtils {
    public const string THEME_DIR = "Themes";

    public static string GetBundlePath(string id) {
        string root = ThemeParser.GetBean(id).bundleType == 1 ? Application.streamingAssetsPath : Application.persistentDataPath;
        return Path.Combine(root, THEME_DIR, id);
    }

    public static string GetAssetParentPath(string id) {
        return id;
    }
}
