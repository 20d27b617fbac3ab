// Stands in for the Android host app: the rewarded-video bridge of the activity. The host's ad network
// keeps a video loaded while host.json's "ads.video_fill" is true; a shown video starts and finishes.
using UnityEngine;

namespace AndroidHost {
    [JavaClass("com.jalmedex.card.ads.RewardedVideoUnityBridge")]
    internal class RewardedVideoUnityBridge {
        public bool isRewardedVideoReady() {
            return HostConfig.GetBool("ads", "video_fill");
        }

        public void preloadRewardedVideo() {
            if (HostConfig.GetBool("ads", "video_fill")) {
                HostActivity.Reply("AdManager", "HandleMessage", 4313, 0, 0, string.Empty);
            } else {
                HostConfig.Log("no rewarded video to load");
            }
        }

        /// <summary>
        /// Plays the loaded video to its end: started (4314), then finished with arg2 = 1
        /// (watched, rewarded) (4315).
        /// </summary>
        public void showRewardedVideo() {
            if (!this.isRewardedVideoReady()) {
                HostConfig.Log("rewarded video not ready");
                return;
            }
            HostConfig.Log("rewarded video played");
            HostActivity.Reply("AdManager", "HandleMessage", 4314, 0, 0, string.Empty);
            HostActivity.Reply("AdManager", "HandleMessage", 4315, 0, 1, string.Empty);
        }
    }
}
