/*
 * Holds one store category's hot, new and full bean lists, plus a source flag.
 */
using System.Collections.Generic;

public class ThemeBeanResult {
	public List<ThemeBean> hotList;
	public List<ThemeBean> newList;
	public List<ThemeBean> allList;
	/// <summary>
	/// 如果从本地的Manifest文件中读出数据，则为false，如果成功从Server Json读出数据，则为true
	/// </summary>
	public bool hasLoadNetData;
}
