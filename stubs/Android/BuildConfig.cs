// Stands in for the Android host app: com.jalmedex.card.solitairefree.BuildConfig, with the values
// of host.json's "build_config".
using UnityEngine;

namespace AndroidHost {
    [JavaClass("com.jalmedex.card.solitairefree.BuildConfig")]
    internal class BuildConfig {
        public static int VERSION_CODE {
            get { return HostConfig.GetInt(0, "build_config", "VERSION_CODE"); }
        }

        public static string VERSION_NAME {
            get { return (string)HostConfig.Get("build_config", "VERSION_NAME"); }
        }

        public static bool FORCE_ENABLE_GOLDEN_FINGER_FOR_EVEN_VERSION {
            get { return HostConfig.GetBool("build_config", "FORCE_ENABLE_GOLDEN_FINGER_FOR_EVEN_VERSION"); }
        }
    }
}
