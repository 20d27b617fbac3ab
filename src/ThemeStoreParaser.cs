/*
 * Turns a store reply JSON into a ThemeBeanResult. Each of list_all, list_hot and list_new that is
 * present becomes a bean list, and a missing one is left null. Every entry is reduced to a numeric
 * id taken from its package name and looked up through ThemeParser. Server-hosted beans
 * (bundleType 2) are then filled with the download and preview URLs, price and tab.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using System.Text.RegularExpressions;
using UnityEngine;

public class ThemeStoreParaser {
	/// <summary>
	/// JSON中数组的键值对, {list_new : [...]}, 数组中的每一个item为 {contentInfo : {}}
	/// </summary>
	public const string KEY_MODULE_HOT = "list_hot";
	public const string KEY_MODULE_NEW = "list_new";
	public const string KEY_MODULE_ALL = "list_all";
	public const string KEY_MODULE_VERSION = "version";
	public const string KEY_LIST_CONTENTS = "contents";
	public const string KEY_CONTENT_INFO = "contentInfo";
	public const string KEY_NAME = "name";
	public const string KEY_ID = "pkgname";
	// 缩略图 URL
	public const string KEY_THUMB = "preview";
	public const string KEY_URL = "downurl";
	public const string KEY_VER_NAME = "versionname";
	public const string KEY_VER_CODE = "versioncode";
	// 价格
	public const string KEY_PRICE = "price";
	// 付款方式
	public const string KEY_PAY_TYPE = "paytype";
	// 付款方式为金币，其余为赢牌数
	public const int PAY_TYPE_COIN = 3;
	public const int PAY_TYPE_WIN = 4;


	/// <summary>
	/// 将JSON格式的字符串转换为ThemeBeanResult对象
	/// </summary>
	/// <returns>The theme bean result.</returns>
	/// <param name="jsonStr">Json string.</param>
	public static ThemeBeanResult GetThemeBeanResult(string jsonStr) {
		Debug.Log("[ThemeStoreParaser] -> GetThemeBeanResult str = " + jsonStr);
		ThemeBeanResult resultBean = new ThemeBeanResult();

		JSONClass contentJsonObj = JSON.Parse(jsonStr).AsObject;
		if (contentJsonObj[KEY_MODULE_ALL] != null) {
			resultBean.allList = GetBeanList(contentJsonObj[KEY_MODULE_ALL][KEY_LIST_CONTENTS].AsArray);
		}
		if (contentJsonObj[KEY_MODULE_HOT] != null) {
			resultBean.hotList = GetBeanList(contentJsonObj[KEY_MODULE_HOT][KEY_LIST_CONTENTS].AsArray);
		}
		if (contentJsonObj[KEY_MODULE_NEW] != null) {
			resultBean.newList = GetBeanList(contentJsonObj[KEY_MODULE_NEW][KEY_LIST_CONTENTS].AsArray);
		}
		return resultBean;
	}

	/// <summary>
	/// 将列表中每个entity转换为Bean
	/// </summary>
	/// <returns>The bean list.</returns>
	/// <param name="listJson">List json.</param>
	public static List<ThemeBean> GetBeanList(JSONArray listJson) {
		Regex patternGetId = new Regex("com\\.[a-zA-Z]+\\.");
		List<ThemeBean> resultList = new List<ThemeBean>();
		for (int i = 0; i < listJson.Count; i++) {
			JSONClass item = (listJson[i])[KEY_CONTENT_INFO].AsObject; // contentInfo JSONClass
			// 必须过滤掉资源包不存在的项
			// getId
			string id = item[KEY_ID];
			// The regex strips every com.<letters>. prefix, so com.abc.12 leaves 12; text that
			// still does not parse leaves idNum at 0, and the entry is skipped.
			id = patternGetId.Replace(id, string.Empty);
			int idNum = -1;
			int.TryParse(id, out idNum);
			if (idNum <= 0) {
				continue;
			}
			ThemeBean bean = ThemeParser.GetBean(idNum + string.Empty);
			// Duplicates within one list, judged by ThemeBean equality, are kept only once.
			if (resultList.Contains(bean)) {
				continue;
			}
			// Beans of any other bundleType are added as ThemeParser returned them, with no store
			// fields and no pay-type filter.
			if (bean.bundleType == 2) {
				bean.downUrl = item[KEY_URL];
				bean.thumbUrl = item[KEY_THUMB];

				// ========== 价格信息，付费或者赢牌解锁 ==========
				int payType = item[KEY_PAY_TYPE].AsInt;
				if (payType != PAY_TYPE_COIN) { // 只取金币购买的
					continue;
				}
				int price = item[KEY_PRICE].AsInt;
				if (payType == PAY_TYPE_COIN) {
					bean.price = price;
				} else if (payType == PAY_TYPE_WIN){
					bean.winCount = price;
				}
				// tab mirrors the id, so id 12 gets tab 12; an id of 0 or less leaves tab as
				// parsed.
				if (bean.id > 0) {
					bean.tab = bean.id;
				}
			}
			
			resultList.Add(bean);
		}
		return resultList;
	}
}
