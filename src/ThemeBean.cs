/// <summary>
/// One item of the theme store: a main theme, backdrop, card face or card back. Two beans are equal
/// when their ids are, so lists built from separate GetBean calls can be deduplicated.
/// </summary>
public class ThemeBean {
    public int id;
    public ThemeConfigType type;
    /// <summary>
    /// 1 = built-in bundle under StreamingAssets; 2 = remote item, downloaded on demand.
    /// </summary>
    public int bundleType;
    public string downUrl;
    public string thumbUrl;
    public int price;
    /// <summary>
    /// Wins needed to unlock the item; -1 when it is not won but bought or built in.
    /// </summary>
    public int winCount = -1;
    public int weight;
    public int tab;

    public override bool Equals(object obj) {
        ThemeBean bean = obj as ThemeBean;
        return bean != null && bean.id == this.id;
    }

    public override int GetHashCode() {
        return this.id;
    }
}
