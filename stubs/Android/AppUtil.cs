// Stands in for the Android host app: com.jalmedex.card.util.AppUtil. The install time is the host's
// first run, kept in a file under Application.persistentDataPath.
using System;
using System.IO;
using UnityEngine;

namespace AndroidHost {
    [JavaClass("com.jalmedex.card.util.AppUtil")]
    internal class AppUtil {
        private static string firstRunFile {
            get { return Path.Combine(Application.persistentDataPath, "host_first_run_hour"); }
        }

        private static long nowHour {
            get { return DateTime.UtcNow.Ticks / TimeSpan.TicksPerHour; }
        }

        /// <summary>
        /// Stores the current hour the first time the host runs.
        /// </summary>
        internal static void RecordFirstRun() {
            if (!File.Exists(firstRunFile)) {
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(firstRunFile, nowHour.ToString());
            }
        }

        /// <summary>
        /// Whole hours since the host's first run.
        /// </summary>
        public static int getAppInstallTimeHour(object context) {
            RecordFirstRun();
            return (int)(nowHour - long.Parse(File.ReadAllText(firstRunFile)));
        }

        public static void goToGooglePlayStore(object context) {
            HostConfig.Log("open Google Play page");
        }
    }
}
