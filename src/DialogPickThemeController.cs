using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The theme picker: the store's items of one type, main themes at first; tab buttons switch the
/// type. An item the player may use, with its bundle on disk, is applied when picked; the others
/// show as locked.
/// </summary>
public class DialogPickThemeController : DialogController {

    [SerializeField]
    private ThemeConfigType type = ThemeConfigType.MainTheme;
    [SerializeField]
    private Transform itemContainer;
    /// <summary>
    /// An inactive item button with a Text child, copied once for every item.
    /// </summary>
    [SerializeField]
    private Button itemTemplate;

    [HideInInspector]
    public Game game;

    private List<GameObject> mItems = new List<GameObject>();

    protected override void Start() {
        ShowItems();
        base.Start();
    }

    /// <summary>
    /// Tab buttons pass the type's name, e.g. "Backdrop".
    /// </summary>
    public void OnClickTab(string typeName) {
        this.type = (ThemeConfigType)Enum.Parse(typeof(ThemeConfigType), typeName);
        ShowItems();
    }

    private void ShowItems() {
        foreach (GameObject item in mItems) {
            Destroy(item);
        }
        mItems.Clear();
        foreach (ThemeBean bean in ThemeStore.Instance.GetResourceData(type).allList) {
            Button button = Instantiate(itemTemplate, itemContainer);
            button.name = "Item" + bean.id;
            button.gameObject.SetActive(true);
            bool usable = IsUsable(bean);
            button.GetComponentInChildren<Text>().text = usable ? bean.id.ToString() : bean.id + " LOCKED";
            button.interactable = usable;
            ThemeBean picked = bean;
            button.onClick.AddListener(() => Pick(picked));
            mItems.Add(button.gameObject);
        }
    }

    /// <summary>
    /// Built-in items that are not won by playing are free, the theme unlocks free everything, and
    /// other items must be owned. The bundle must be on disk either way.
    /// </summary>
    private bool IsUsable(ThemeBean bean) {
        bool unlocked = (bean.bundleType == 1 && bean.winCount <= 0)
            || OwnedItems.GetInstance().GetOwnedCount(bean.id) > 0
            || IapManager.IsPurchased(IapManager.PRODUCT_ID_UNLOCK_ALL_THEME)
            || IapManager.IsPurchased(IapManager.PRODUCT_ID_UNLOCK_ALL);
        return unlocked && File.Exists(ThemePathUtils.GetBundlePath(bean.id + string.Empty));
    }

    private void Pick(ThemeBean bean) {
        GameTheme.instance.ChangeConfig(bean.type, bean.id + string.Empty);
        Dismiss();
    }
}
