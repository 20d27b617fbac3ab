// Stands in for the Android host app: com.unity3d.player.UnityPlayer, which holds the activity and
// delivers the host's messages to Unity objects.
using UnityEngine;

namespace AndroidHost {
    [JavaClass("com.unity3d.player.UnityPlayer")]
    internal class UnityPlayer {
        public static HostActivity currentActivity = new HostActivity();

        /// <summary>
        /// Calls method on the active object of that name at the start of the next frame, as the
        /// real player does from the Java thread.
        /// </summary>
        public static void UnitySendMessage(string obj, string method, string message) {
            EngineLoop.Post(() => {
                GameObject go = GameObject.Find(obj);
                if (go == null) {
                    HostConfig.Log("UnitySendMessage: no object " + obj + " for " + method + " " + message);
                } else {
                    go.SendMessage(method, message);
                }
            });
        }
    }
}
