/*
 * Keeps one persistent store object that holds the bean lists for backdrops, themes, card backs
 * and card faces. Each list starts from local and already-downloaded resources, and Start asks the
 * host for all four categories. HandleStoreResult parses a reply and starts thumbnail downloads.
 * It then replaces the matching category through its setter, which merges local items back in,
 * raises that category's unseen counter when the server version grows, and fires the callbacks
 * registered for that category. RequestRefresh asks again only for a category that has not yet
 * received network data.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class ThemeStore : MonoBehaviour {

	// 数据刷新完成时的回调
	public delegate void OnRefreshComplete();

	// tag for log
	private const string TAG = "[ThemeStore] -> ";

	private static ThemeStore sInstance;

	/// <summary>
	/// Creating the store on first access works because AddComponent runs Awake at once, which sets
	/// sInstance before the getter returns.
	/// </summary>
	public static ThemeStore Instance {
		get {
			if (sInstance == null) {
				Init();
			}
			return sInstance;
		}
	}

	public static void Init() {
		GameObject go = new GameObject("ThemeStore");
		go.AddComponent<ThemeStore>();
	}

	/// <summary>
	/// One multicast delegate per category, fired at the end of HandleStoreResult for that
	/// category.
	/// </summary>
	private Dictionary<ThemeConfigType, OnRefreshComplete> refreshCallbackDic = new Dictionary<ThemeConfigType, OnRefreshComplete>();

	private ThemeBeanResult mBackdropData;
	public ThemeBeanResult backdropData {
		get {
			// On first read the category is built from local and downloaded resources alone, so
			// hasLoadNetData stays false until a network result is assigned.
			if (mBackdropData == null) {
				mBackdropData = new ThemeBeanResult();
				mBackdropData.allList = new List<ThemeBean>();
				AddLocalResource(ThemeConfigType.Backdrop, mBackdropData.allList);
			}
			return this.mBackdropData;
		}
		set { 
			mBackdropData = value;
			// A reply without list_all arrives with a null allList, so an empty list is made
			// before local items are merged in.
			if (mBackdropData.allList == null) {
				mBackdropData.allList = new List<ThemeBean>();
			}
			AddLocalResource(ThemeConfigType.Backdrop, mBackdropData.allList);
		}
	}

	private ThemeBeanResult mThemeData;
	public ThemeBeanResult themeData {
		get {
			if (mThemeData == null) {
				mThemeData = new ThemeBeanResult();
				mThemeData.allList = new List<ThemeBean>();
				AddLocalResource(ThemeConfigType.MainTheme, mThemeData.allList);
			}
			return this.mThemeData;
		}
		set { 
			mThemeData = value;
			if (mThemeData.allList == null) {
				mThemeData.allList = new List<ThemeBean>();
			}
			// Network theme lists keep the server order, with local items appended unsorted;
			// local-only data is sorted.
			if (!mThemeData.hasLoadNetData) {// 本地资源，区分本地和网络
				AddLocalResource(ThemeConfigType.MainTheme, mThemeData.allList, true);
			} else {
				AddLocalResource(ThemeConfigType.MainTheme, mThemeData.allList, false);
			}
		}
	}

	private ThemeBeanResult mCardBackData;
	public ThemeBeanResult cardBackData {
		get {
			if (mCardBackData == null) {
				mCardBackData = new ThemeBeanResult();
				mCardBackData.allList = new List<ThemeBean>();
				AddLocalResource(ThemeConfigType.CardBack, mCardBackData.allList);
			}
			return this.mCardBackData;
		}
		set { 
			mCardBackData = value;
			if (mCardBackData.allList == null) {
				mCardBackData.allList = new List<ThemeBean>();
			}
			AddLocalResource(ThemeConfigType.CardBack, mCardBackData.allList);
		}
	}

	private ThemeBeanResult mCardFaceData;
	public ThemeBeanResult cardFaceData {
		get {
			if (mCardFaceData == null) {
				mCardFaceData = new ThemeBeanResult();
				mCardFaceData.allList = new List<ThemeBean>();
				AddLocalResource(ThemeConfigType.CardFace, mCardFaceData.allList);
			}
			return this.mCardFaceData;
		}
		set { 
			mCardFaceData = value;
			if (mCardFaceData.allList == null) {
				mCardFaceData.allList = new List<ThemeBean>();
			}
			AddLocalResource(ThemeConfigType.CardFace, mCardFaceData.allList);
		}
	}



	void Awake() {
		sInstance = this;
		DontDestroyOnLoad (this);
	}

	// Use this for initialization
	void Start () {
		// All four categories are requested once at startup; the matching result codes are handled
		// in HandleStoreResult.
		RequestRefreshAll();
	}

	void RequestRefreshAll() {
		AppUtils.SendHostMessage(GameConstants.MSG_REQUEST_INNER_STORE_BG, 0, 0);
		AppUtils.SendHostMessage(GameConstants.MSG_REQUEST_INNER_STORE_CARD_B, 0, 0);
		AppUtils.SendHostMessage(GameConstants.MSG_REQUEST_INNER_STORE_CARD_F, 0, 0);
		AppUtils.SendHostMessage(GameConstants.MSG_REQUEST_INNER_STORE_THEME, 0, 0);
	}

	public void HandleStoreResult(string jsonStr) {
		// message.what picks the category and message.extra carries the store JSON, which is
		// parsed here and again below for the version block.
		Message message = Message.Obtain(jsonStr);
		ThemeBeanResult beanResult = ThemeStoreParaser.GetThemeBeanResult(message.extra);

		// load thumbs
		ThemeThumbLoader.instance.LoadThumbs(beanResult.allList);
		// Set before the assignment below, so that the themeData setter takes its unsorted network
		// branch.
		beanResult.hasLoadNetData = true;

		ThemeConfigType type = ThemeConfigType.Undefined;
		string unseenKey = string.Empty;
		string unseenChangeTopic = string.Empty;
		string versionKey = string.Empty;

		// An unknown code updates no list and fires no callback.
		switch (message.what) {
		case GameConstants.MSG_RESULT_INNER_STORE_BG :
			this.backdropData = beanResult;
			type = ThemeConfigType.Backdrop;
			unseenKey = "unseen_new_backdrop_count";
			unseenChangeTopic = "unseen_backdrop_change";
			versionKey = "store_version_backdrop";
			break;
		case GameConstants.MSG_RESULT_INNER_STORE_THEME :
			this.themeData = beanResult;
			type = ThemeConfigType.MainTheme;
			versionKey = "store_version_theme";
			unseenKey = "unseen_new_theme_count";
			unseenChangeTopic = "unseen_theme_change";
			break;
		case GameConstants.MSG_RESULT_INNER_STORE_CARD_F :
			this.cardFaceData = beanResult;
			type = ThemeConfigType.CardFace;
			unseenKey = "unseen_new_cardface_count";
			unseenChangeTopic = "unseen_cardface_change";
			versionKey = "store_version_cardface";
			break;
		case GameConstants.MSG_RESULT_INNER_STORE_CARD_B :
			this.cardBackData = beanResult;
			type = ThemeConfigType.CardBack;
			unseenKey = "unseen_new_cardback_count";
			unseenChangeTopic = "unseen_cardback_change";
			versionKey = "store_version_cardback";
			break;
		default :
			type = ThemeConfigType.Undefined; 
			break;
		}
			
		JSONClass contentJsonObj = JSON.Parse(message.extra).AsObject;
		JSONClass versionInfoJson = contentJsonObj["version"].AsObject;
		int versionCode = versionInfoJson["updateversion"].AsInt;
		int preVersionCode = Prefs.Instance.GetInt(versionKey);
		// The counter rises by one per version increase, however large: stored 3 and server 5 add
		// one unseen item, and the stored version becomes 5, so the same reply again changes
		// nothing.
		if (preVersionCode < versionCode) {
			// 版本不同，有新的内容，小红点＋1
			Prefs.Instance.SetInt(unseenKey, Prefs.Instance.GetInt(unseenKey) + 1);
			Prefs.Instance.SetInt(versionKey, versionCode);
			Prefs.Instance.Save();
			// unseen change notify
			Notification.Publisher.Instance.Publish(unseenChangeTopic, null);
		}

		// 刷新主界面，如果在大厅
		if (type != ThemeConfigType.Undefined) {
			// The entry holds null once all its subscribers were removed, and is then skipped.
			if (refreshCallbackDic.ContainsKey(type) && refreshCallbackDic[type] != null) {
				refreshCallbackDic [type] ();
			}
		}
	}

	/// <summary>
	/// === 外部类主动刷新数据 ===
	/// </summary>
	/// <param name="type">Type.</param>
	public void RequestRefresh(ThemeConfigType type) {
		int downloadType = -1;
		switch (type) {
		case ThemeConfigType.Backdrop :
			downloadType = GameConstants.MSG_REQUEST_INNER_STORE_BG;
			break;
		case ThemeConfigType.CardBack :
			downloadType = GameConstants.MSG_REQUEST_INNER_STORE_CARD_B;
			break;
		case ThemeConfigType.CardFace :
			downloadType = GameConstants.MSG_REQUEST_INNER_STORE_CARD_F;
			break;
		case ThemeConfigType.MainTheme :
			downloadType = GameConstants.MSG_REQUEST_INNER_STORE_THEME;
			break;
		default :
			downloadType = -1;
			break;
		}
		if (downloadType < 0) {
			return;
		}

		// 当网络数据没有下载过，向Host发送Message 请求刷新
		if (!GetResourceData(type).hasLoadNetData) {
			Debug.Log(TAG + "ReqeustRefresh-> type = " + type + " sendHostMessage");
			AppUtils.SendHostMessage(downloadType, 0, 0);
		}
	}

	public void RegisterRefreshCallback(ThemeConfigType type, OnRefreshComplete callback) {
		// Registering the same callback twice makes it run twice per refresh, and each unregister
		// removes one copy.
		if (refreshCallbackDic.ContainsKey(type)) {
			refreshCallbackDic[type] += callback;
		} else {
			refreshCallbackDic.Add(type, callback);
		}
	}

	public void UnregisterRefreshCallback(ThemeConfigType type, OnRefreshComplete callback) {
		if (refreshCallbackDic.ContainsKey(type)) {
			refreshCallbackDic[type] -= callback;
		}
	}

	/// <summary> 
	/// 获取通过编辑器做好的，加到Manifest上的下载好的AssetBundle	
	/// </summary>
	/// <returns>The downloaded asset list.</returns>
	List<ThemeBean> GetDownloadedAssetList() {
		// Turns every entry of the downloaded-bundle manifest into a bean with no type filtering;
		// AddLocalResource filters by type.
		List<ThemeBean> beanList = new List<ThemeBean>();
		JSONArray assetArr = AssetBundleUtils.GetDownloadedAssetArr();
		for (int i = 0; i < assetArr.Count; i++) {
			ThemeBean bean = ThemeParser.GetBean(assetArr[i]);
			beanList.Add(bean);
		}
		return beanList;
	}

	/// <summary>
	/// 给列表排序
	/// </summary>
	/// <param name="resource">Resource.</param>
	void SortListData(List<ThemeBean> resource) {
		// winCount大于0的按升序排在前面，其余weight为0的在前，再按weight升序
		resource.Sort(delegate(ThemeBean x, ThemeBean y) {
			if (x.winCount > 0 && y.winCount < 0) {
				return -1;
			} else if (x.winCount < 0 && y.winCount > 0) {
				return 1;
			} else if (x.winCount > 0 && y.winCount > 0) {
				return x.winCount < y.winCount ? -1 : (x.winCount > y.winCount ? 1 : 0);
			} else if (x.weight == 0 && y.weight != 0) {
				return -1;
			} else if (x.weight != 0 && y.weight == 0) {
				return 1;
			} else if (x.weight > 0 && y.weight > 0) {
				return x.weight < y.weight ? -1 : (x.weight > y.weight ? 1 : 0);
			} else if (x.weight > 0 && y.weight < 0) {
				return -1;
			} else if (x.weight < 0 && y.weight > 0) {
				return 1;
			} else {
				return 0;
			}
		});
		// 默认的Theme 置于第一位。
		int idx = resource.FindIndex(obj => obj.id == GameTheme.DEFAULT_THEME_ID);
		if (idx >= 0 && idx < resource.Count) {
			ThemeBean defTheme = resource[idx];
			resource.RemoveAt(idx);
			resource.Insert(0, defTheme);
		}
	}

	/// <summary>
	/// 加载本地Asseets目录下的资源
	/// </summary>
	/// <param name="type">Type.</param>
	void AddLocalResource(ThemeConfigType type, List<ThemeBean> resource, bool needSort = true) {
		// Local config entries are added first, skipping ones already in the list by ThemeBean
		// equality. Downloaded bundles follow, but only those of the requested type. The list is
		// extended in place, so the result object that owns it changes too.
		string[] localResourceArr = ThemeLocalConfigReader.GetLocalResourceArray(type);
		for (int i = 0; i < localResourceArr.Length; i++) {
			ThemeBean bean = ThemeParser.GetBean(localResourceArr[i]);
			if (resource.Contains(bean)) {
				continue;
			}
			resource.Add(bean);
		}
		// 遍历下载好的资源，显示已下载的资源
		List<ThemeBean> downloadList = GetDownloadedAssetList();
		foreach (ThemeBean item in downloadList) {
			if (!resource.Contains(item) && type == item.type) {
				resource.Add(item);
			}
		}

		if (needSort) {
			SortListData(resource);
		}

	}


	public ThemeBeanResult GetResourceData(ThemeConfigType itemType) {
		switch(itemType) {
		case ThemeConfigType.Backdrop :
			return backdropData;
		case ThemeConfigType.CardBack :
			return cardBackData;
		case ThemeConfigType.CardFace :
			return cardFaceData;
		case ThemeConfigType.MainTheme :
			return themeData;
		}
		// Other types get a fresh empty result rather than a cached one.
		return new ThemeBeanResult();
	}
}
