// Stands in for the Android host app: com.jalmedex.card.outside.AbtestSdk (remote config), with the
// values of host.json's "abtest".
using UnityEngine;

namespace AndroidHost {
    [JavaClass("com.jalmedex.card.outside.AbtestSdk")]
    internal class AbtestSdk {
        /// <summary>
        /// Seconds before the bottom banner reloads from its second source; 0 for never.
        /// </summary>
        public static int getBotBannerConfig(object context) {
            return HostConfig.GetInt(0, "abtest", "bot_banner_config");
        }

        /// <summary>
        /// Comma-separated backdrop indexes won by playing, e.g. "2,5,9", or null.
        /// </summary>
        public static string getWinnableBackdrops(object context) {
            return (string)HostConfig.Get("abtest", "winnable_backdrops");
        }
    }
}
