// Engine stand-in: UnityEngine.Application (paths from settings, platform, Quit, lowMemory).
using System;
using System.IO;

namespace UnityEngine {
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application {
        public delegate void LowMemoryCallback();

        /// <summary>Raised when the host reports memory pressure.</summary>
        public static event LowMemoryCallback lowMemory;

        /// <summary>Set by Quit; the player (or test) ends the run when it sees it.</summary>
        public static bool quitRequested { get; internal set; }

        public static RuntimePlatform platform {
            get { return RuntimePlatform.Android; }
        }

        public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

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

        /// <summary>As on a device, prefs are saved on the way out.</summary>
        public static void Quit() {
            quitRequested = true;
            PlayerPrefs.Save();
            Debug.Log("Application.Quit()");
        }

        /// <summary>The stand-in draws nothing, so there is no frame to capture; the request is logged.</summary>
        public static void CaptureScreenshot(string filename) {
            Debug.Log("Application.CaptureScreenshot(" + filename + "): nothing is drawn, no file written");
        }

        internal static void RaiseLowMemory() {
            lowMemory?.Invoke();
        }
    }
}
