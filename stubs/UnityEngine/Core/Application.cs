// Engine stand-in: UnityEngine.Application (paths from settings, platform, Quit).
using System;
using System.IO;
using System.Text.Json.Nodes;

namespace UnityEngine {
    public enum RuntimePlatform { Android = 11 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

    public static class Application {
        public delegate void LowMemoryCallback();

        /// <summary>Raised on memory pressure, which the stand-in never has.</summary>
        public static event LowMemoryCallback lowMemory;

        /// <summary>Set by Quit; the player ends the run when it sees it.</summary>
        public static bool quitRequested { get; private set; }

        public static RuntimePlatform platform {
            get { return RuntimePlatform.Android; }
        }

        /// <summary>The device's network, which the host stand-in's host.json can turn off ("network": false).</summary>
        public static NetworkReachability internetReachability {
            get {
                JsonNode network = AndroidHost.HostConfig.Get("network");
                return network != null && !network.GetValue<bool>() ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
            }
        }

        /// <summary>The project root (holding Assets/): SOLITAIRE_ROOT, else the folder holding Solitaire.sln above the program.</summary>
        internal static string projectRoot {
            get {
                string root = Environment.GetEnvironmentVariable("SOLITAIRE_ROOT");
                if (!string.IsNullOrEmpty(root)) return root;
                for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent) {
                    if (File.Exists(Path.Combine(d.FullName, "Solitaire.sln"))) return d.FullName;
                }
                return AppContext.BaseDirectory;
            }
        }

        public static string dataPath {
            get { return Path.Combine(projectRoot, "Assets"); }
        }

        public static string streamingAssetsPath {
            get { return Path.Combine(projectRoot, "Assets", "StreamingAssets"); }
        }

        /// <summary>SOLITAIRE_DATA, else the user's local application data folder; created on use.</summary>
        public static string persistentDataPath {
            get {
                string path = Environment.GetEnvironmentVariable("SOLITAIRE_DATA");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Solitaire");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string temporaryCachePath {
            get { return Directory.CreateDirectory(Path.Combine(persistentDataPath, "cache")).FullName; }
        }

        /// <summary>Asks the player to end the run; it saves the prefs on the way out, as a device does.</summary>
        public static void Quit() {
            quitRequested = true;
            Debug.Log("Application.Quit()");
        }

        /// <summary>
        /// The stand-in draws nothing, so the capture is a blank PNG of the screen's size; a relative name is
        /// under persistentDataPath, as on Android, whose folder must exist.
        /// </summary>
        public static void CaptureScreenshot(string filename) {
            string path = Path.Combine(persistentDataPath, filename);
            if (!Directory.Exists(Path.GetDirectoryName(path))) {
                Debug.LogError("Failed to store screen shot (" + path + ")");
                return;
            }
            File.WriteAllBytes(path, ImageConversion.BlankPng(Screen.width, Screen.height));
            Debug.Log("Application.CaptureScreenshot wrote " + path);
        }
    }
}
