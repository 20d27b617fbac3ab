using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The theme picker: the store's items of one type, main themes at first; tab buttons switch the
/// type. Each item shows its thumbnail (a store thumbnail as soon as it is downloaded), its price
/// and whether it is owned and selected. Picking an owned item applies it, downloading its bundle
/// first when it is not on disk; an item with a coin price is bought first, or the coin shop opens
/// when the coins are too few. Showing a type's items clears its unseen count.
/// </summary>
public class DialogPickThemeController : DialogController, Observer {

    [SerializeField]
    private ThemeConfigType type = ThemeConfigType.MainTheme;
    [SerializeField]
    private Transform itemContainer;
    /// <summary>
    /// An inactive item button with the children Thumb (RawImage), Text, Price (Text), Owned and
    /// Selected (marks), copied once for every item.
    /// </summary>
    [SerializeField]
    private Button itemTemplate;
    [SerializeField]
    private Text textCoins;

    [HideInInspector]
    public Game game;

    private List<GameObject> mItems = new List<GameObject>();

    protected override void Start() {
        ThemeThumbLoader.instance.AddObserver(this);
        ShowItems();
        base.Start();
    }

    protected override void OnDestroy() {
        ThemeThumbLoader.instance.DeleteObserver(this);
        base.OnDestroy();
    }

    /// <summary>
    /// Tab buttons pass the type's name, e.g. "Backdrop".
    /// </summary>
    public void OnClickTab(string typeName) {
        this.type = (ThemeConfigType)Enum.Parse(typeof(ThemeConfigType), typeName);
        ShowItems();
    }

    /// <summary>
    /// A store thumbnail has been downloaded: arg is its item id.
    /// </summary>
    public void OnUpdate(Observable o, object arg) {
        foreach (ThemeBean bean in ThemeStore.Instance.GetResourceData(type).allList) {
            Transform item = itemContainer.Find("Item" + bean.id);
            if (bean.id.Equals(arg) && item != null) {
                ShowThumb(bean, item);
            }
        }
    }

    private void ShowItems() {
        foreach (GameObject item in mItems) {
            Destroy(item);
        }
        mItems.Clear();
        textCoins.text = ResourceController.GetInstance().coins + string.Empty;
        int selectedId = GameTheme.instance.GetSelectedId(type);
        foreach (ThemeBean bean in ThemeStore.Instance.GetResourceData(type).allList) {
            Button button = Instantiate(itemTemplate, itemContainer);
            button.name = "Item" + bean.id;
            button.gameObject.SetActive(true);
            bool owned = IsOwned(bean);
            bool locked = !owned && bean.price <= 0;
            button.transform.Find("Text").GetComponent<Text>().text = locked ? bean.id + " LOCKED" : bean.id.ToString();
            button.transform.Find("Price").GetComponent<Text>().text = owned || locked ? string.Empty : bean.price + " COINS";
            button.transform.Find("Owned").gameObject.SetActive(owned);
            button.transform.Find("Selected").gameObject.SetActive(bean.id == selectedId);
            button.interactable = !locked;
            ShowThumb(bean, button.transform);
            ThemeBean picked = bean;
            button.onClick.AddListener(() => Pick(picked));
            mItems.Add(button.gameObject);
        }
        // The unseen counts follow ThemeConfigType's order, without Undefined.
        int index = (int)type - 1;
        if (Prefs.Instance.GetInt(Notification.Events.PrefKeysToCheck[index]) != 0) {
            Prefs.Instance.SetInt(Notification.Events.PrefKeysToCheck[index], 0);
            Prefs.Instance.Save();
            Notification.Publisher.Instance.Publish(Notification.Events.EventNames[index], null);
        }
    }

    private void ShowThumb(ThemeBean bean, Transform item) {
        ThemeThumbLoader.instance.GetThumbTexture(bean, bean.type, (Texture2D texture, bool owned) => {
            if (item != null) {
                item.Find("Thumb").GetComponent<RawImage>().texture = texture;
            }
        });
    }

    /// <summary>
    /// Built-in items that are not won by playing are free, the theme unlocks free everything, and
    /// other items must be owned.
    /// </summary>
    private bool IsOwned(ThemeBean bean) {
        return (bean.bundleType == 1 && bean.winCount <= 0)
            || OwnedItems.GetInstance().GetOwnedCount(bean.id) > 0
            || IapManager.IsPurchased(IapManager.PRODUCT_ID_UNLOCK_ALL_THEME)
            || IapManager.IsPurchased(IapManager.PRODUCT_ID_UNLOCK_ALL);
    }

    private void Pick(ThemeBean bean) {
        if (!IsOwned(bean)) {
            if (ResourceController.GetInstance().coins < bean.price) {
                AppUtils.Upload101WithEntrance(StatCode.COINS_SHOW, string.Empty, StatCode.ENTRANCE_COIN_SHOW_LACK);
                DialogCoinsController.Show();
                return;
            }
            ResourceController.GetInstance().GainCoins(-bean.price, StatCode.GetTab(bean.type));
            OwnedItems.GetInstance().SetOwnedCount(bean.id, 1);
            OwnedItems.GetInstance().OutputToPrefs();
            Prefs.Instance.Save();
            ShowItems();
        }
        if (File.Exists(ThemePathUtils.GetBundlePath(bean.id + string.Empty))) {
            Apply(bean);
            return;
        }
        DialogDownloadProgressController dialog = DialogManager.Instance.ShowDialog(
            DialogManager.Instance.LoadDialog("DialogDownloadProgress")) as DialogDownloadProgressController;
        dialog.themeBean = bean;
        // A failed download leaves no bundle: nothing is applied and the picker stays.
        dialog.onTaskComplete = (DialogDownloadProgressController sender, WWWExecutor.Task task) => {
            if (File.Exists(ThemePathUtils.GetBundlePath(bean.id + string.Empty))) {
                Apply(bean);
            }
        };
    }

    private void Apply(ThemeBean bean) {
        GameTheme.instance.ChangeConfig(bean.type, bean.id + string.Empty);
        Dismiss();
    }
}
