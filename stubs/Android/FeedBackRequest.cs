// Stands in for the Android host app: com.jalmedex.card.rating.FeedBackRequest; the feedback sent is
// printed as one line.
using UnityEngine;

namespace AndroidHost {
    [JavaClass("com.jalmedex.card.rating.FeedBackRequest")]
    internal class FeedBackRequest {
        public static void sendFeedBack(object context, string content) {
            HostConfig.Log("feedback " + content);
        }
    }
}
