// Stands in for the Android host app: the native ad object a virtual module holds
// (HostActivity.getAdObject), of the ad class named in host.json.
using UnityEngine;

namespace AndroidHost {
    [JavaClass("com.jalmedex.card.ads.NativeAd")]
    internal class NativeAd {
        private JavaLangClass mClass;

        public NativeAd(string className) {
            this.mClass = new JavaLangClass(className);
        }

        public JavaLangClass getClass() {
            return this.mClass;
        }
    }
}
