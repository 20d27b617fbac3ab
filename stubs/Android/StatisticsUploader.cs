// Stands in for the Android host app: com.jalmedex.card.statistics.StatisticsUploader, the in-house
// statistics; each upload is printed as one line.
using UnityEngine;

namespace AndroidHost {
    [JavaClass("com.jalmedex.card.statistics.StatisticsUploader")]
    internal class StatisticsUploader {
        private static StatisticsUploader sInstance = new StatisticsUploader();

        public static StatisticsUploader getInstance(object context) {
            return sInstance;
        }

        public void upload101Statistics(string operation, string obj, string entrance, string tab, bool success) {
            HostConfig.Log("upload101 " + operation + " obj=" + obj + " entrance=" + entrance + " tab=" + tab + " success=" + success);
        }

        public void upload103Statistics(string operation, string obj, int tab) {
            HostConfig.Log("upload103 " + operation + " obj=" + obj + " tab=" + tab);
        }

        public void upload103Statistics(string operation, string obj, int tab, string entrance) {
            HostConfig.Log("upload103 " + operation + " obj=" + obj + " tab=" + tab + " entrance=" + entrance);
        }
    }
}
