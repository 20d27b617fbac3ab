/*
 * Bridges game code to the hosting Android activity over JNI, fetching UnityPlayer.currentActivity
 * afresh on each call and invoking Java methods on it or on static Java helper classes. A cached
 * probe, HasAndroidHost, guards the statistics, host-message, storage, launch and signature
 * members: without an activity that answers isHost they return early or return an empty string
 * instead of throwing. The Upload101 overloads funnel into one string-tab method and the Upload103
 * pair each call the uploader directly. The tracker, build-info, resource, preference and A/B-test
 * members run with no host check, so their Java classes must be present. VerifyHostSignature
 * derives a string from the package signing certificate through activity methods and quits the app
 * unless it matches an entry of sSign.
 */
using UnityEngine;

public class AppUtils {
    /// <summary>
    /// Tri-state cache: 0 means not yet probed, 1 means isHost ran without throwing, -1 means it
    /// threw; being static, the first probe's result holds for the rest of the process.
    /// </summary>
    private static int sAndroidHost = 0;

    private static bool HasAndroidHost() {
        if (sAndroidHost == 0) {
            var currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer")
                .GetStatic<AndroidJavaObject>("currentActivity");
            try {
                // The return value is ignored; only whether the Java call throws decides the
                // cached state, so a missing isHost method yields -1.
                currentActivity.Call("isHost");
                sAndroidHost = 1;

            } catch (System.Exception) {
                sAndroidHost = -1;
                Debug.Log("HasAndroidHost: -1");
            }
        }
        // Only the state 1 reports true; -1 reports false on every later call without probing
        // again.
        return sAndroidHost > 0;
    }

    /// <summary>
    /// Each entry is compared verbatim with the string VerifyHostSignature derives from the signing
    /// certificate; a match on any entry lets the app keep running.
    /// </summary>
    private static string[] sSign = new string[] {
        "5ZXV7Z66V0XW6886ZWYY9VYXV5VVW09X4U56661Y",
    };
    /// <summary>
    /// Reads the first signing certificate of this package, passes its bytes to the activity's dt
    /// with "SHA", turns the result into a string with bths, transforms that with sds, and compares
    /// it with every sSign entry.
    /// </summary>
    public static void VerifyHostSignature() {
        if (!HasAndroidHost()) {
            return;
        }
        // su stays empty if anything below throws (the catch swallows it), if the signatures field
        // is null, or if the array is empty; an empty su matches no shown entry, so the app quits.
        string su = string.Empty;
        try {
            var currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer")
                .GetStatic<AndroidJavaObject>("currentActivity");
            var pm = currentActivity.Call<AndroidJavaObject>("getPackageManager");
            var pkgName = currentActivity.Call<string>("getPackageName");
            // 0x40 is the PackageManager flag that makes getPackageInfo fill in the signatures
            // field; without it that field is not populated.
            var GET_SIGNATURES = 0x40;
            var mPackageInfo = pm.Call<AndroidJavaObject>("getPackageInfo", pkgName, GET_SIGNATURES);
            var mSignatures = mPackageInfo.Get<AndroidJavaObject>("signatures");
            // A zero raw JNI handle means the Java field is null, and the conversion below is
            // skipped so su stays empty.
            if (mSignatures.GetRawObject().ToInt32() != 0) {
                // Converts the Java Signature[] into managed wrappers; only element 0 is used, so
                // further certificates are never checked.
                var signature = AndroidJNIHelper.ConvertFromJNIArray<AndroidJavaObject[]>(mSignatures.GetRawObject());
                if (signature.Length > 0) {
                    var sig = signature[0].Call<AndroidJavaObject>("toByteArray");
                    sig = currentActivity.Call<AndroidJavaObject>("dt", sig, "SHA");
                    var str = currentActivity.Call<string>("bths", sig);
                    su = currentActivity.Call<string>("sds", str);
                }
            }
        } catch (System.Exception) {
        }

        // enable here means "quit": it starts true and only an ordinal, case-sensitive
        // string.Equals match against some entry clears it.
        bool enable = true;
        foreach (var s in sSign) {
            if (s.Equals(su)) {
                enable = false;
            }
        }
        if (enable) {
            Application.Quit();
        }
    }

    /// <summary>
    /// Converts the int tab to its decimal string (7 becomes "7") and delegates, so both overloads
    /// reach the same Java call.
    /// </summary>
    public static void Upload101(string operationCode, string statisticsObject, 
        string entrance, int tabId, bool success) {
        var customDataString = tabId + string.Empty;
        Upload101(operationCode, statisticsObject, entrance, customDataString, success);
    }
    public static void Upload101(string operationCode, string statisticsObject, 
        string entrance, string tabId, bool success) {
        // Without a host the event is dropped silently; nothing is queued for later.
        if (!HasAndroidHost()) {
            return;
        }
        var currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer")
            .GetStatic<AndroidJavaObject>("currentActivity");
        // The uploader is fetched with getInstance on every upload, passing the current activity;
        // no reference is kept on the C# side.
        var instance = new AndroidJavaClass("com.jalmedex.card.statistics.StatisticsUploader")
            .CallStatic<AndroidJavaObject>("getInstance", currentActivity);
        // JNI picks the Java overload from the runtime argument types, so the order operation,
        // object, entrance, String tab, boolean success must match the Java method.
        instance.Call("upload101Statistics", operationCode, statisticsObject, entrance, tabId, success);
    }

    public static void Upload101WithEntrance(string operationCode, string statisticsObject, 
        string entrance) {
        // Tab 0 reaches Java as "0" and success is fixed to true.
        Upload101(operationCode, statisticsObject, entrance, 0, true);
    }

    public static void Upload101WithTab(string operationCode, string statisticsObject, int tabId) {
        // Sends an empty entrance string and success true; tabId is converted to text by the int
        // overload.
        Upload101(operationCode, statisticsObject, string.Empty, tabId, true);
    }

    public static void Upload103WithTab(string operationCode, string statisticsObject,
        int tabId)
    {
        if (!HasAndroidHost()) {
            return;
        }
        var currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer")
            .GetStatic<AndroidJavaObject>("currentActivity");
        var instance = new AndroidJavaClass("com.jalmedex.card.statistics.StatisticsUploader")
            .CallStatic<AndroidJavaObject>("getInstance", currentActivity);
        // Passes tabId as an int with no entrance; Upload103 adds the entrance after the tab, so
        // the two reach different overloads of upload103Statistics.
        instance.Call("upload103Statistics", operationCode, statisticsObject, tabId);
    }

    public static void Upload103(string operationCode, string statisticsObject,
        string entrance, int tabId)
    {
        if (!HasAndroidHost()) {
            return;
        }
        var currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer")
            .GetStatic<AndroidJavaObject>("currentActivity");
        var instance = new AndroidJavaClass("com.jalmedex.card.statistics.StatisticsUploader")
            .CallStatic<AndroidJavaObject>("getInstance", currentActivity);
        instance.Call("upload103Statistics", operationCode, statisticsObject, tabId, entrance);
    }

    public static void PlayVideo(string fileName) {
    }

    public static void SendHostMessage(int what, int arg1, int arg2) {
        if (!HasAndroidHost()) {
            return;
        }
        var currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer")
            .GetStatic<AndroidJavaObject>("currentActivity");
        // Forwards three Java ints; the overload below adds a String after them.
        currentActivity.Call("sendMessage", what, arg1, arg2);
    }

    public static void SendHostMessage(int what, int arg1, int arg2, string extra) {
        if (!HasAndroidHost()) {
            return;
        }
        var currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer")
            .GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("sendMessage", what, arg1, arg2, extra);
    }

    public static void PostHostMessage(int what, int arg1, int arg2, long delay) {
        if (!HasAndroidHost()) {
            return;
        }
        var currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer")
            .GetStatic<AndroidJavaObject>("currentActivity");
        // Calls the activity method named PostHostMessage with the delay passed as a Java long.
        currentActivity.Call("PostHostMessage", what, arg1, arg2, delay);
    }

    public static void PostHostMessage(int what, int arg1, int arg2, string extra, long delay) {
        if (!HasAndroidHost()) {
            return;
        }
        var currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer")
            .GetStatic<AndroidJavaObject>("currentActivity");
        // This overload calls the activity method PostMessage, passing extra before the delay.
        currentActivity.Call("PostMessage", what, arg1, arg2, extra, delay);
    }

    public static bool IsNetworkConnected() {
        // Checks only whether a carrier or local-area route is reported; it says nothing about
        // whether a server can be reached.
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    public static string GetInternalStorage() {
        if (!HasAndroidHost()) {
            // An empty result means no host; callers must treat it as "no path".
            return string.Empty;
        }
        var currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer")
            .GetStatic<AndroidJavaObject>("currentActivity");
        return currentActivity.Call<string>("getInternalStorage");
    }

    public static void UACTrackEvent(string eventName) {
        // No HasAndroidHost check here or in the second overload; if the tracker class is absent,
        // constructing the AndroidJavaClass throws.
        var currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer")
            .GetStatic<AndroidJavaObject>("currentActivity");
        new AndroidJavaClass("com.jalmedex.card.uac.UACTracker")
            .CallStatic("trackEvent", currentActivity, eventName);
    }

    public static void UACTrackEvent(string eventName, int count) {
        var currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer")
            .GetStatic<AndroidJavaObject>("currentActivity");
        new AndroidJavaClass("com.jalmedex.card.uac.UACTracker")
            .CallStatic("trackEvent", currentActivity, eventName, count);
    }

    public static int VERSION_CODE
    {
        get {
            // Read through JNI on every access, so repeated use pays the lookup cost each time.
            var cls = new AndroidJavaClass("com.jalmedex.card.solitairefree.BuildConfig");
            return cls.GetStatic<int>("VERSION_CODE");
        }
    }

    public static string VERSION_NAME {
        get {
            var cls =  new AndroidJavaClass("com.jalmedex.card.solitairefree.BuildConfig");
            return cls.GetStatic<string>("VERSION_NAME");
        }
    }

    public static int botBannerConfig {
        get {
            var currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer")
                .GetStatic<AndroidJavaObject>("currentActivity");
            // Returns the SDK's int as is; its meaning is defined on the Java side.
            return new AndroidJavaClass("com.jalmedex.card.outside.AbtestSdk")
                .CallStatic<int>("getBotBannerConfig", currentActivity);
        }
    }

    public static Texture2D ReadNativeImage(string name, int width, int height) {
        // The initial size is only a placeholder, since LoadImage resizes the texture to the
        // decoded image; the texture has no mipmaps and uses linear color.
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGBA32, false, true);

        var cls = new AndroidJavaClass("com.jalmedex.card.solitairefree.R$mipmap");
        // The name must be a field of R$mipmap; reading a missing static field throws.
        var id = cls.GetStatic<int>(name);
        
        var currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer")
        .GetStatic<AndroidJavaObject>("currentActivity");

        var resources = currentActivity.Call<AndroidJavaObject>("getResources");
        var inputStream = resources.Call<AndroidJavaObject>("openRawResource", id);

        var bytes = new System.Collections.Generic.List<byte>();
        // Reads one byte per JNI call until read returns -1 at end of stream, so a 20,480-byte
        // image takes 20,481 calls.
        while (true) {
            var readByte = inputStream.Call<int>("read");
            if (readByte == -1) {
                break;
            }
            bytes.Add((byte)readByte);
        }
        inputStream.Call("close");

        // LoadImage decodes the PNG or JPG bytes into the texture; Apply then uploads its pixels.
        tex.LoadImage(bytes.ToArray());
        tex.Apply();

        return tex;
    }

    public static int GetAppInstallTimeHour() {
        var currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer")
            .GetStatic<AndroidJavaObject>("currentActivity");
        // Returns the Java helper's int unchanged; no host probe guards this or the two methods
        // that follow.
        return new AndroidJavaClass("com.jalmedex.card.util.AppUtil")
            .CallStatic<int>("getAppInstallTimeHour", currentActivity);
    }

    public static void SendFeedBack(string content) {
        var currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer")
            .GetStatic<AndroidJavaObject>("currentActivity");
        new AndroidJavaClass("com.jalmedex.card.rating.FeedBackRequest")
            .CallStatic("sendFeedBack", currentActivity, content);
    }

    public static void GotoPlayStore() {
        var currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer")
            .GetStatic<AndroidJavaObject>("currentActivity");
        new AndroidJavaClass("com.jalmedex.card.util.AppUtil")
            .CallStatic("goToGooglePlayStore", currentActivity);
    }

    public static int GetSharedPreferences(string key, int defaultValue) {
        var currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer")
            .GetStatic<AndroidJavaObject>("currentActivity");
        // Opens the preferences file named "Solitaire" in private mode 0; getInt returns
        // defaultValue when the key is absent.
        var sp = currentActivity.Call<AndroidJavaObject>("getSharedPreferences", "Solitaire", 0);
        return sp.Call<int>("getInt", key, defaultValue);
    }

    /// <summary>
    /// Parses a comma-separated list, so "3,7,12" becomes {3, 7, 12}; a null from Java gives null,
    /// while an empty string splits into one empty element and int.Parse throws FormatException.
    /// </summary>
    public static int[] winnableThemeItems {
        get 
        {
            var currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer")
                .GetStatic<AndroidJavaObject>("currentActivity");
            var strArr = new AndroidJavaClass("com.jalmedex.card.outside.AbtestSdk")
                .CallStatic<string>("getWinnableBackdrops", currentActivity);
            if (strArr == null) {
                return null;
            }
            var strIndex = strArr.Split(',');
            var intIndex = new int[strIndex.Length];
            for (int i = 0; i < intIndex.Length; i++) {
                intIndex[i] = int.Parse(strIndex[i]);
            }
            return intIndex;
        }
    }

    public static bool isInterstitialWild {
        get {
            return true;
        }
    }

    public static void TellAndroidLaunchFinish() {
        if (!HasAndroidHost()) {
            return;
        }
        var currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer")
                .GetStatic<AndroidJavaObject>("currentActivity");
        // Signals the host activity through launchFinish; nothing is sent without a host.
        currentActivity.Call("launchFinish");
    }
}
