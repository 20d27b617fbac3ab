// Stands in for the Android host app: com.jalmedex.card.uac.UACTracker (conversion events); each
// event is printed as one line.
using UnityEngine;

namespace AndroidHost {
    [JavaClass("com.jalmedex.card.uac.UACTracker")]
    internal class UACTracker {
        public static void trackEvent(object context, string name) {
            HostConfig.Log("uac " + name);
        }

        public static void trackEvent(object context, string name, int count) {
            HostConfig.Log("uac " + name + " count=" + count);
        }
    }
}
