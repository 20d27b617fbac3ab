// Stands in for the Android host app: com.unity_native_view.GameMenuAdNativeViewBridge, the native
// view that shows the game menu's ad over the Unity view. The stand-in draws nothing.
using UnityEngine;

namespace AndroidHost {
    [JavaClass("com.unity_native_view.GameMenuAdNativeViewBridge")]
    internal class GameMenuAdNativeViewBridge {
        private int mVmId;

        public GameMenuAdNativeViewBridge(object activity, int vmId, object nativeAd) {
            this.mVmId = vmId;
        }

        /// <summary>
        /// Where the native view sits, in screen pixels; nothing is drawn.
        /// </summary>
        public void updateRect(int left, int right, int top, int bottom) {
            HostConfig.Log("native ad " + this.mVmId + " rect left=" + left + " right=" + right + " top=" + top + " bottom=" + bottom);
        }

        public void setVisibleByUnity() {
            HostConfig.Log("native ad " + this.mVmId + " visible");
        }

        public void setGoneByUnity() {
            HostConfig.Log("native ad " + this.mVmId + " gone");
        }

        public void destroyByUnity() {
            HostConfig.Log("native ad " + this.mVmId + " destroyed");
        }
    }
}
