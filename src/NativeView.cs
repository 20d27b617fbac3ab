using UnityEngine;

public class NativeView : MonoBehaviour {

    private RectTransform rectTrans;
    private AndroidJavaObject bridgeToNative;

    private Vector3[] cornersBuffer = new Vector3[4];

    void Start() {
#if UNITY_ANDROID
        if (Application.platform == RuntimePlatform.Android) {
            AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject cA = up.GetStatic<AndroidJavaObject>("currentActivity");
            int vmId = AdManager.GetInstance().GetAdVmid(AdManager.AdEntry.GameMenu);
            AndroidJavaObject nativeAD = cA.Call<AndroidJavaObject>("getAdObject", vmId);
            bridgeToNative = new AndroidJavaObject(
                    "com.unity_native_view.GameMenuAdNativeViewBridge",
                    cA,
                    vmId,
                    nativeAD);
            up.Dispose();
            cA.Dispose();
            if (nativeAD != null) {
                nativeAD.Dispose();
            }
        }
#endif

        rectTrans = GetComponent<RectTransform>();

        print("NativeView:Start");
    }

    void LateUpdate() {
        print("NativeView:LateUpdate");

        if (rectTrans.hasChanged) {
            rectTrans.GetWorldCorners(cornersBuffer);
            Camera mainACamera = Camera.main;

            for (int i = 0; i < cornersBuffer.Length; i++)
                cornersBuffer[i] = mainACamera.WorldToScreenPoint(cornersBuffer[i]);

#if UNITY_ANDROID
            if (Application.platform == RuntimePlatform.Android) {
                bridgeToNative.Call("updateRect",
                        Mathf.RoundToInt(cornersBuffer[0].x), // Left
                        Mathf.RoundToInt(cornersBuffer[2].x), // Right
                        mainACamera.pixelHeight - Mathf.RoundToInt(cornersBuffer[2].y), // Top
                        mainACamera.pixelHeight - Mathf.RoundToInt(cornersBuffer[0].y)); // Bottom
            }
#endif
            rectTrans.hasChanged = false;
        }
    }

    void OnEnable() {
        print("NativeView:OnEnable");
#if UNITY_ANDROID
        if (bridgeToNative != null) {
            bridgeToNative.Call("setVisibleByUnity");
            rectTrans.hasChanged = true;
        }
#endif
    }

    void OnDisable() {
        print("NativeView:OnDisable");
#if UNITY_ANDROID
        if (bridgeToNative != null) {
            bridgeToNative.Call("setGoneByUnity");
            rectTrans.hasChanged = true;
        }
#endif
    }

    void OnDestroy() {
#if UNITY_ANDROID
        if (Application.platform == RuntimePlatform.Android && bridgeToNative != null) {
            bridgeToNative.Call("destroyByUnity");
            bridgeToNative.Dispose();
        }
#endif
    }
}
