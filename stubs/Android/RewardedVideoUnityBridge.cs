// Stands in for the Android host app: the rewarded-video bridge of the activity. A video is ready
// once preloaded when host.json's "ads.video_fill" is true; a shown video starts and finishes.
using UnityEngine;

namespace AndroidHost {
    [JavaClass("com.jalmedex.card.ads.RewardedVideoUnityBridge")]
    internal class RewardedVideoUnityBridge {
        private bool mPreloaded;

        public bool isRewardedVideoReady() {
            return this.mPreloaded && HostConfig.GetBool("ads", "video_fill");
        }

        public void preloadRewardedVideo() {
            if (HostConfig.GetBool("ads", "video_fill")) {
                this.mPreloaded = true;
                HostActivity.Reply("AdManager", "HandleMessage", 4313, 0, 0, string.Empty);
            } else {
                HostConfig.Log("no rewarded video to load");
            }
        }

        /// <summary>
        /// Plays the preloaded video to its end: started (4314), then finished with arg2 = 1
        /// (watched, rewarded) (4315).
        /// </summary>
        public void showRewardedVideo() {
            if (!this.isRewardedVideoReady()) {
                HostConfig.Log("rewarded video not ready");
                return;
            }
            this.mPreloaded = false;
            HostConfig.Log("rewarded video played");
            HostActivity.Reply("AdManager", "HandleMessage", 4314, 0, 0, string.Empty);
            HostActivity.Reply("AdManager", "HandleMessage", 4315, 0, 1, string.Empty);
        }
    }
}
