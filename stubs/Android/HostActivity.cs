// Stands in for the Android host app: its activity (UnityPlayer.currentActivity), which answers the
// game's JNI calls and the host messages sent by AppUtils.SendHostMessage.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

namespace AndroidHost {
    [JavaClass("com.jalmedex.card.solitairefree.MainActivity")]
    internal class HostActivity {
        private static readonly JsonSerializerOptions sJsonOptions = new JsonSerializerOptions {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };
        /// <summary>
        /// Store list per request code: 4500 backdrop, 4502 theme, 4504 card face, 4506 card back.
        /// </summary>
        private static readonly string[] sStoreKeys = { "backdrop", "theme", "cardface", "cardback" };

        /// <summary>
        /// The host's record of the user's GDPR consent.
        /// </summary>
        private static string sConsentFile {
            get { return Path.Combine(Application.persistentDataPath, "host_gdpr_consent"); }
        }

        /// <summary>
        /// Loaded virtual modules: vmid to the source type it was loaded with.
        /// </summary>
        private Dictionary<int, int> mLoadedAds = new Dictionary<int, int>();
        private RewardedVideoUnityBridge mVideoBridge = new RewardedVideoUnityBridge();

        public bool isHost() {
            return true;
        }

        /// <summary>
        /// The host notes its first run and tells the game to start.
        /// </summary>
        public void launchFinish() {
            AppUtil.RecordFirstRun();
            UnityPlayer.UnitySendMessage("Game", "LaunchFinish", string.Empty);
        }

        public void sendMessage(int what, int arg1, int arg2) {
            this.sendMessage(what, arg1, arg2, null);
        }

        public void sendMessage(int what, int arg1, int arg2, string extra) {
            switch (what) {
            case 4400: // version config request
                // Unanswered while host.json's "version" is null (config unavailable), so a launch pops no "latest version" dialog.
                if (HostConfig.Get("version") != null) {
                    Reply("Game", "HandleMessage", 4402, BuildConfig.VERSION_CODE, 0,
                        HostConfig.Get("version").ToJsonString(sJsonOptions));
                }
                break;
            case 4300: // load virtual module arg1 from source type arg2
                if (HostConfig.GetBool("ads", "fill")) {
                    this.mLoadedAds[arg1] = arg2;
                    Reply("AdManager", "HandleMessage", 4310, arg1, arg2, string.Empty);
                } else {
                    HostConfig.Log("ad " + arg1 + " not filled");
                }
                break;
            case 4301:
                this.ShowAd(arg1);
                break;
            case 4302:
                HostConfig.Log("hide ad " + arg1);
                break;
            case 4304: // launch interstitial: the host's own module, loaded with the app, shown and closed at once
                HostConfig.Log(HostConfig.GetBool("ads", "fill") ? "show launch interstitial" : "launch interstitial not loaded");
                break;
            case 4103:
                HostConfig.Log("toast " + extra);
                break;
            case 4105:
                HostConfig.Log("open URL " + extra);
                break;
            case 4106:
                HostConfig.Log("open Google Play page");
                break;
            case 4403:
                HostConfig.Log("open update URL " + extra);
                break;
            case 15:
                HostConfig.Log("gold finger command " + extra);
                break;
            case 4104:
                this.CheckRedeemCode(extra);
                break;
            case 4407: // must the user still be asked for consent under GDPR?
                bool ask = HostConfig.GetBool("gdpr_region") && !File.Exists(sConsentFile);
                Reply("GDPRController", "HandleGDPRMessage", 4407, ask ? 1 : 0, 0, string.Empty);
                break;
            case 4404:
                File.WriteAllText(sConsentFile, "agreed");
                HostConfig.Log("GDPR agreed");
                break;
            case 4405: // delete the user's data (arg1 1 from the consent guide, 2 from settings); it needs the network
                if (Application.internetReachability == NetworkReachability.NotReachable) {
                    HostConfig.Log("GDPR data deletion failed: no network");
                    Reply("GDPRController", "HandleGDPRMessage", 4499, 0, 0, string.Empty);
                    break;
                }
                File.Delete(sConsentFile);
                HostConfig.Log("GDPR disagreed, user data deleted (arg1=" + arg1 + ")");
                Reply("GDPRController", "HandleGDPRMessage", 4499, 1, 0, string.Empty);
                break;
            case 4408:
                HostConfig.Log("GDPR agreement shown");
                break;
            case 4500:
            case 4502:
            case 4504:
            case 4506:
                this.AnswerStoreList(what);
                break;
            default:
                HostConfig.Log("unknown message " + what + " " + arg1 + " " + arg2 + " " + extra);
                break;
            }
        }

        /// <summary>
        /// The app comes back to the foreground: the host asks the game for its resume interstitial.
        /// </summary>
        public void onResume() {
            Reply("AdManager", "HandleMessage", 4319, 0, 0, string.Empty);
        }

        public SharedPreferences getSharedPreferences(string name, int mode) {
            return new SharedPreferences(HostConfig.Get("shared_prefs", name));
        }

        public string getInternalStorage() {
            string dir = Path.Combine(Application.persistentDataPath, "internal");
            Directory.CreateDirectory(dir);
            return dir;
        }

        public HostResources getResources() {
            return new HostResources();
        }

        /// <summary>
        /// The ad loaded for that module, or null when none is.
        /// </summary>
        public NativeAd getAdObject(int vmid) {
            if (!this.mLoadedAds.ContainsKey(vmid)) {
                return null;
            }
            return new NativeAd((string)HostConfig.Get("ads", "native_ad_class"));
        }

        public RewardedVideoUnityBridge getRewardedVideoUnityBridge() {
            return this.mVideoBridge;
        }

        /// <summary>
        /// Sends {"what","arg1","arg2","extra"} to method on the named object, one frame later.
        /// </summary>
        internal static void Reply(string obj, string method, int what, int arg1, int arg2, string extra) {
            var msg = new JsonObject { ["what"] = what, ["arg1"] = arg1, ["arg2"] = arg2, ["extra"] = extra ?? string.Empty };
            UnityPlayer.UnitySendMessage(obj, method, msg.ToJsonString(sJsonOptions));
        }

        /// <summary>
        /// Shows a loaded module; an interstitial is closed at once and must be loaded again.
        /// A banner's shown message carries the source type it was loaded with.
        /// </summary>
        private void ShowAd(int vmid) {
            if (!this.mLoadedAds.ContainsKey(vmid)) {
                HostConfig.Log("ad " + vmid + " not loaded");
                return;
            }
            var interstitials = HostConfig.Get("ads", "interstitial_vmids") as JsonArray;
            bool interstitial = interstitials != null && interstitials.Any(id => (int)id == vmid);
            HostConfig.Log("show ad " + vmid);
            Reply("AdManager", "HandleMessage", 4311, vmid, 0, interstitial ? string.Empty : this.mLoadedAds[vmid].ToString());
            if (interstitial) {
                this.mLoadedAds.Remove(vmid);
                Reply("AdManager", "HandleMessage", 4312, vmid, 0, string.Empty);
            }
        }

        private void CheckRedeemCode(string code) {
            JsonNode reward = HostConfig.Get("redeem_codes", code);
            if (reward != null) {
                Reply("DialogRedeemCode(Clone)", "HandleRedeemCodeResult", 4298, 1, (int)reward["value"], (string)reward["type"]);
            } else {
                Reply("DialogRedeemCode(Clone)", "HandleRedeemCodeResult", 4298, 0, 0, "This code is not valid.");
            }
        }

        /// <summary>
        /// Answers a store list request with the list from host.json, its preview and downurl
        /// files turned into addresses on the loopback file server (an address stays as it is).
        /// </summary>
        private void AnswerStoreList(int what) {
            string type = sStoreKeys[(what - 4500) / 2];
            JsonNode store = HostConfig.Get("store", type);
            if (store == null) {
                HostConfig.Log("no store list for " + type);
                return;
            }
            store = store.DeepClone();
            string baseUrl = StoreFileServer.Start();
            foreach (string list in new[] { "list_all", "list_hot", "list_new" }) {
                var contents = store[list]?["contents"] as JsonArray;
                if (contents == null) {
                    continue;
                }
                foreach (JsonNode item in contents) {
                    JsonNode info = item["contentInfo"];
                    foreach (string key in new[] { "preview", "downurl" }) {
                        if (info[key] != null && !((string)info[key]).StartsWith("http")) {
                            info[key] = baseUrl + (string)info[key];
                        }
                    }
                }
            }
            Reply("ThemeStore", "HandleStoreResult", what + 1, 0, 0, store.ToJsonString(sJsonOptions));
        }
    }
}
