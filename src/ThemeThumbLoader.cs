/*
 * Fetches and serves theme thumbnails. LoadThumbs starts a download into the temporary cache for
 * each server-hosted bean (bundleType 2) whose cache file is missing; a finished download notifies
 * observers with the bean id and uploads a preview event. GetThumbTexture hands a texture to its
 * callback from a local bundle, a cached image file or a cached bundle, checked in that order. The
 * bool is true only for a texture read from a cached file, which DialogAwardItemController then
 * destroys. When none of these sources exists, the callback is never called.
 */
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;

public class ThemeThumbLoader : Observable {

	/// <summary>
	/// 暂时采用硬编码，缩略图，在AssetBundle中存储时候，如为 {packageName} 中的 thumb.png, 则赋值为 thumb
	/// </summary>
	public const string FILE_PATH_THEME_THUMB = "Thumb/thumb";
	public const string FILE_PATH_BACKDROP_THUMB = "Backdrop/Thumb/desk";
	public const string FILE_PATH_CARD_FACE_THUMB = "CardFace/Thumb/thumb";
	public const string FILE_PATH_CARD_BACK_THUMB = "CardBack/Thumb/thumb";

	private static ThemeThumbLoader mInstance;
	private ThemeThumbLoader() {}
	public static ThemeThumbLoader instance {
		get {
			if (mInstance == null) {
				mInstance = new ThemeThumbLoader();
			}
			return mInstance;
		}
	}

	/// <summary>
	/// The cache filename is the url's hash code, worked out the same in every run (string.GetHashCode
	/// changes from run to run on .NET). Two URLs with the same hash share one file. A null url throws.
	/// </summary>
	public static string GetCacheFullPath(string url) {
		// For example, the url ab gives 0 * 31 + 97 = 97, then 97 * 31 + 98 = 3105, so the file is
		// named 3105.
		string fileName = System.Linq.Enumerable.Aggregate(url, 0, (h, c) => h * 31 + c) + string.Empty; // 用hashCode值进行缓存
		return Path.Combine (Application.temporaryCachePath, fileName);
	}

	/// <summary>
	/// 下载Resource 服务器上的资源，单个
	/// </summary>
	/// <param name="bean">Bean.</param>
	public void LoadThumb(ThemeBean bean) {
		// Only server-hosted beans (bundleType 2) are downloaded; others are ignored.
		if (bean.bundleType == 2) {
			DownloadThumbTask task = new DownloadThumbTask(bean); 
			task.Download(OnTaskComplete); // 加载结束时的回调
		}
	}

	/// <summary>
	/// 下载Resource 服务器上的资源，多个
	/// </summary>
	/// <param name="beans">Beans.</param>
	public void LoadThumbs(List<ThemeBean> beans) {
		foreach (ThemeBean bean in beans) {
			LoadThumb(bean);
		}
	}

	/// <summary>
	///  处理加载完成时的回调，Notify Observers
	/// </summary>
	/// <param name="bean">Bean.</param>
	public void OnTaskComplete(ThemeBean bean) {
		NotifyObservers(bean.id);
	}

	/// <summary>
	/// 获取Url资源，即本地文件转换为Texture
	/// </summary>
	/// <param name="bean">Bean.</param>
	/// <param name="callback">Callback.</param>
	public void GetThumbTexture(ThemeBean bean, ThemeConfigType configType, System.Action<Texture2D, bool> callback) {
		string thumbPath = GetThumbFilePath(configType);
		// Bundled beans load synchronously from their local AssetBundle, trying png before jpg;
		// the callback gets null if neither asset exists.
		if (bean.bundleType == 1) {
			string assetBundlePath = ThemePathUtils.GetAssetParentPath(bean.id + string.Empty);
			AssetBundle assetBundle =  AssetBundleUtils.LoadFromLocalFile(ThemePathUtils.GetBundlePath(bean.id + string.Empty));
			string ext = ".png";
			string thumbAssetPath = Path.Combine(assetBundlePath, thumbPath + ext);
			Texture2D texture = assetBundle.LoadAsset<Texture2D>(thumbAssetPath);// 缩略图的名称，在服务端此数据为固定数据，需要固定文件夹名和文件名
			if (texture == null) {
				ext = ".jpg";
				thumbAssetPath = Path.Combine(assetBundlePath, thumbPath + ext);
				texture = assetBundle.LoadAsset<Texture2D>(thumbAssetPath);
			}
			callback(texture, false);
		} else {
			// 如果本地没有缩略图，但是有AssetBundle缓存，则先进入缓存的AssetBundle中查找缩略图
			string filePath = GetCacheFullPath(bean.thumbUrl);
			string assetBundlePath = ThemePathUtils.GetBundlePath(bean.id + string.Empty);
			// A cached image file wins over a cached bundle; it loads asynchronously through
			// WWWExecutor, so the callback runs later.
			if (File.Exists(filePath)) {
				LoadTextureTask task = new LoadTextureTask(filePath, callback);
				task.Load();
			} else if (File.Exists(assetBundlePath)){
				string assetBundleCachePath = ThemePathUtils.GetAssetParentPath(bean.id + string.Empty);
				AssetBundle assetBundle =  AssetBundleUtils.LoadFromLocalFile(assetBundlePath);
				Texture2D texture = assetBundle.LoadAsset<Texture2D>(Path.Combine(assetBundleCachePath, thumbPath + ".png"));// 缩略图的名称，在服务端此数据为固定数据，需要固定文件夹名和文件名
				if (texture == null) {
					texture = assetBundle.LoadAsset<Texture2D>(Path.Combine(assetBundleCachePath, thumbPath + ".jpg"));
				}
				callback(texture, false);
			}

		}
	}

	/// <summary>
	/// 检查该缩略图是否存在
	/// </summary>
	/// <returns><c>true</c>, if if thumb has load was checked, <c>false</c> otherwise.</returns>
	/// <param name="bean">Bean.</param>
	public bool CheckIfThumbHasLoad(ThemeBean bean) {
		if (bean.bundleType == 1) { // 本地资源，缩略图总是存在
			return true;
		}
		// 缩略图缓存或AssetBundle缓存存在即可
		string cacheFilePath = Path.Combine (Application.temporaryCachePath, (bean.thumbUrl).GetHashCode () + string.Empty); // 缩略图缓存路径
		string assetBundlePath = ThemePathUtils.GetBundlePath (bean.id + string.Empty);
		if (File.Exists (assetBundlePath)) { // 如果assetBundle存在
			return true;
		} else if (File.Exists(cacheFilePath)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Maps each config type to its bundle-relative thumbnail path without an extension;
	/// GetThumbTexture appends png or jpg.
	/// </summary>
	string GetThumbFilePath(ThemeConfigType type) {
		string filePath;
		switch(type) {
		case ThemeConfigType.Backdrop :
			filePath = FILE_PATH_BACKDROP_THUMB;
			break;
		case ThemeConfigType.MainTheme :
			filePath = FILE_PATH_THEME_THUMB;
			break;
		case ThemeConfigType.CardBack :
			filePath = FILE_PATH_CARD_BACK_THUMB;
			break;
		case ThemeConfigType.CardFace :
			filePath = FILE_PATH_CARD_FACE_THUMB;
			break;
		default :
			filePath = string.Empty;
			break;
		}
		return filePath;
	}
	

	/// <summary>
	/// 内部类，将缩略图下载到本地缓存，文件名为URL的hashCode
	/// </summary>
	private class DownloadThumbTask : DownloadTask {

		private ThemeBean bean;
		private System.Action<ThemeBean> doneAction;
		/// <summary>
		/// The save path is the hashed cache file, and the base completion action is replaced with
		/// OnDownLoadComplete.
		/// </summary>
		public DownloadThumbTask(ThemeBean bean) : base(bean.thumbUrl, GetCacheFullPath(bean.thumbUrl), null, null) {
			this.bean = bean;
			this.taskCompleteAction = OnDownLoadComplete; //custom
		}
		public void Download(System.Action<ThemeBean> doneAction) {
			this.doneAction = doneAction;
			// If the file is already cached, nothing starts, so doneAction is never called and no
			// preview event is uploaded.
			if (!File.Exists(mSavePath)) { // 如果不存在，则进行下载
				this.Start();
			}

		}

		public void OnDownLoadComplete(int responseCode, string error) {
			string eventId = string.Empty;
			// 缩略图不同，Event Id不同
			switch(bean.type) {
			case ThemeConfigType.Backdrop :
				eventId = "solitaire_background_preview";
				break;
			case ThemeConfigType.CardBack :
				eventId = "solitaire_cardback_preview";
				break;
			case ThemeConfigType.CardFace :
				eventId = "solitaire_cardface_preview";
				break;
			case ThemeConfigType.MainTheme :
				eventId = "solitaire_theme_preview";
				break;
			}
			// Only response 200 notifies observers through doneAction; any other code is uploaded
			// with result 0.
			if (responseCode == 200) {
				if (doneAction != null) {
					doneAction(bean);
				}
				AppUtils.Upload101(eventId, string.Empty, bean.id + string.Empty, 1, true);
			} else {
				AppUtils.Upload101(eventId, responseCode + string.Empty, bean.id + string.Empty, 0, true);
			}

		}
	}

	/// <summary>
	/// 将WWW 的返回类型 WWW 转换为 texture2d 的内部类
	/// </summary>
	private class LoadTextureTask : WWWExecutor.Task {

		private string mFilePath;
		private System.Action<Texture2D, bool> mCallback;
		public LoadTextureTask(string filePath, System.Action<Texture2D, bool> callback = null) {
			mFilePath = filePath;
			mCallback = callback;
		}

		/* Task */
		public string url {
			get {
				// Reads the cached file from disk through a file URL.
				return "file://" + mFilePath;
			}
		}
		private bool _isCancelled = false;
		public bool isCancelled {
			get {
				return _isCancelled;
			}
			set {
				_isCancelled = value;
			}
		}
		public void Load() {
			WWWExecutor.Instance.AddTask(this);
		}
		public void OnProgressChange(float progress) {
		}
		public void OnTaskComplete(WWW loader) {
			if (mCallback != null) {
				// true marks the texture as newly created from the loader, for the receiver to
				// destroy.
				mCallback(loader.texture, true);
			}
		}
	}

}

/// <summary>
/// Plain data: each item pairs an id with a winOrder and a tab, beside a separate array of win
/// counts.
/// </summary>
public class WinnableThemeConfig {
	public WinnableItem[] items;
	public int[] winCounts;

	public class WinnableItem {
		public int id;
		public int winOrder;
		public int tab;
	}
}
