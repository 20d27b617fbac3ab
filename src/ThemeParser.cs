using System;

/// <summary>
/// Builds a fresh ThemeBean for an id. The id range gives the type: 1xxxxxx main theme, 2xxxxxx
/// backdrop, 3xxxxxx card face, 4xxxxxx card back. Ids listed in the built-in config are local
/// bundles; every other id is a remote item.
/// </summary>
public class ThemeParser {

    public static ThemeBean GetBean(string id) {
        return GetBean(int.Parse(id));
    }

    public static ThemeBean GetBean(int id) {
        ThemeBean bean = new ThemeBean();
        bean.id = id;
        bean.type = TypeOfId(id);
        bean.bundleType = Array.IndexOf(ThemeLocalConfigReader.GetLocalResourceArray(bean.type), id + string.Empty) >= 0 ? 1 : 2;
        bean.tab = id;
        // An item that is won by playing takes its win threshold and statistics tab from the winnable config.
        WinnableThemeConfig config = ThemeLocalConfigReader.GetWinnableConfig();
        foreach (WinnableThemeConfig.WinnableItem item in config.items) {
            if (item.id == id && item.winOrder < config.winCounts.Length) {
                bean.winCount = config.winCounts[item.winOrder];
                bean.tab = item.tab;
            }
        }
        return bean;
    }

    static ThemeConfigType TypeOfId(int id) {
        switch (id / 1000000) {
        case 1:
            return ThemeConfigType.MainTheme;
        case 2:
            return ThemeConfigType.Backdrop;
        case 3:
            return ThemeConfigType.CardFace;
        case 4:
            return ThemeConfigType.CardBack;
        default:
            return ThemeConfigType.Undefined;
        }
    }
}
