using System.IO;
using UnityEngine;

/// <summary>
/// Singleton holding the sprites of the selected look. A main theme supplies the card faces, the
/// card back and the backdrop; a backdrop, card face or card back item chosen on its own overrides
/// that part until another main theme is chosen. The choices are kept in Prefs, 0 meaning "from
/// the main theme".
/// </summary>
public class GameTheme {

    public const int DEFAULT_THEME_ID = 1000000;
    public const string KEY_SELECTED_THEME = "selected_theme";
    public const string KEY_SELECTED_BACKGROUND = "selected_background";
    public const string KEY_SELECTED_CARD_FACE = "selected_cardface";
    public const string KEY_SELECTED_CARD_BACK = "selected_cardback";

    // Card id = suit + rank * 4, with CardModel's suit order; a face sprite is named rank then suit, e.g. "10H".
    static readonly string[] numberStrs = { "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };
    static readonly char[] suitChars = { 'D', 'C', 'H', 'S' };

    private static GameTheme mInstance;
    public static GameTheme instance {
        get {
            if (mInstance == null) {
                mInstance = new GameTheme();
            }
            return mInstance;
        }
    }

    /// <summary>
    /// Fired after ChangeConfig has applied a choice, so live cards can take the new sprites.
    /// </summary>
    public event System.Action onThemeChanged;

    private Sprite[] mCardFaceSprites = new Sprite[52];
    private Sprite mCardBackSprite;

    private GameTheme() {
        LoadCardFaces();
        LoadCardBack();
        LoadBackdrop();
    }

    public Sprite cardBackSprite {
        get {
            return this.mCardBackSprite;
        }
    }

    public Sprite GetCardFaceSprite(int cardId) {
        return this.mCardFaceSprites[cardId];
    }

    /// <summary>
    /// Applies and remembers a choice. A main theme also drops the separate backdrop, card face and
    /// card back choices, so the whole look comes from it.
    /// </summary>
    public void ChangeConfig(ThemeConfigType type, string id) {
        int itemId = int.Parse(id);
        switch (type) {
        case ThemeConfigType.MainTheme:
            Prefs.Instance.SetInt(KEY_SELECTED_THEME, itemId);
            Prefs.Instance.SetInt(KEY_SELECTED_BACKGROUND, 0);
            Prefs.Instance.SetInt(KEY_SELECTED_CARD_FACE, 0);
            Prefs.Instance.SetInt(KEY_SELECTED_CARD_BACK, 0);
            LoadCardFaces();
            LoadCardBack();
            LoadBackdrop();
            break;
        case ThemeConfigType.Backdrop:
            Prefs.Instance.SetInt(KEY_SELECTED_BACKGROUND, itemId);
            LoadBackdrop();
            break;
        case ThemeConfigType.CardFace:
            Prefs.Instance.SetInt(KEY_SELECTED_CARD_FACE, itemId);
            LoadCardFaces();
            break;
        case ThemeConfigType.CardBack:
            Prefs.Instance.SetInt(KEY_SELECTED_CARD_BACK, itemId);
            LoadCardBack();
            break;
        default:
            return;
        }
        Prefs.Instance.Save();
        if (this.onThemeChanged != null) {
            this.onThemeChanged();
        }
    }

    /// <summary>
    /// The item in use for a type: the picker marks it.
    /// </summary>
    public int GetSelectedId(ThemeConfigType type) {
        return GetSelectedId(type == ThemeConfigType.Backdrop ? KEY_SELECTED_BACKGROUND : type == ThemeConfigType.CardFace
            ? KEY_SELECTED_CARD_FACE : type == ThemeConfigType.CardBack ? KEY_SELECTED_CARD_BACK : KEY_SELECTED_THEME);
    }

    /// <summary>
    /// The item chosen for a part, else the main theme, else the default theme.
    /// </summary>
    int GetSelectedId(string key) {
        int id = Prefs.Instance.GetInt(key);
        if (id == 0) {
            id = Prefs.Instance.GetInt(KEY_SELECTED_THEME);
        }
        return id == 0 ? DEFAULT_THEME_ID : id;
    }

    Sprite LoadSprite(int id, string assetName) {
        string idStr = id + string.Empty;
        AssetBundle bundle = AssetBundleUtils.LoadFromLocalFile(ThemePathUtils.GetBundlePath(idStr));
        return bundle.LoadAsset<Sprite>(Path.Combine(ThemePathUtils.GetAssetParentPath(idStr), assetName + ".png"));
    }

    /// <summary>
    /// The one image that an item keeps right in the folder (its thumbnail lies deeper): each item
    /// names its own backdrop and card back art.
    /// </summary>
    Sprite LoadFolderSprite(int id, string folder) {
        string prefix = ThemePathUtils.GetAssetParentPath(id + string.Empty) + "/" + folder + "/";
        AssetBundle bundle = AssetBundleUtils.LoadFromLocalFile(ThemePathUtils.GetBundlePath(id + string.Empty));
        string name = System.Array.Find(bundle.GetAllAssetNames(), n => n.StartsWith(prefix) && n.IndexOf('/', prefix.Length) < 0);
        return bundle.LoadAsset<Sprite>(name);
    }

    void LoadCardFaces() {
        int id = GetSelectedId(KEY_SELECTED_CARD_FACE);
        for (int i = 0; i < this.mCardFaceSprites.Length; i++) {
            this.mCardFaceSprites[i] = LoadSprite(id, "CardFace/" + numberStrs[i / 4] + suitChars[i % 4]);
        }
    }

    void LoadCardBack() {
        this.mCardBackSprite = LoadFolderSprite(GetSelectedId(KEY_SELECTED_CARD_BACK), "CardBack");
    }

    /// <summary>
    /// Shows the backdrop on the scene's "Backdrop" object (a SpriteRenderer) when there is one.
    /// </summary>
    void LoadBackdrop() {
        Sprite backdropSprite = LoadFolderSprite(GetSelectedId(KEY_SELECTED_BACKGROUND), "Backdrop");
        GameObject backdrop = GameObject.Find("Backdrop");
        if (backdrop != null) {
            backdrop.GetComponent<SpriteRenderer>().sprite = backdropSprite;
        }
    }
}
