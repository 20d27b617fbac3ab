/*
 * Shows a newly awarded backdrop or theme and lets the player apply it. The caller fills bean, and
 * optionally isForceUse, before Start runs. Start then sets the message, the matching preview
 * panel and either the use or the force-use buttons, and asks ThemeThumbLoader for a thumbnail,
 * which arrives through OnThumbnailCreated. The use button stores the choice, lowers the unseen
 * counter, notifies badge listeners, applies the config and saves prefs before dismissing.
 * OnDestroy frees the preview texture only when the loader marked it as one this dialog must
 * destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogAwardItemController : DialogController
{
    [HideInInspector]
    public bool isForceUse = false;

    [HideInInspector]
    public ThemeBean bean;
    [HideInInspector]
    public Game game;

    [SerializeField]
    GameObject backgroundPreviewPanel;
    [SerializeField]
    GameObject themePreviewPanel;
    [SerializeField]
    Text contentText;
    [SerializeField]
    GameObject panelUse;
    [SerializeField]
    GameObject panelForceUse;

    bool needDestroy = false;
    Texture2D previewTexture;
    public override bool backCancelable
    {
        get { return false; }
    }

    protected override void Start()
    {
        // Only Backdrop and MainTheme are handled here; any other type leaves the text unchanged
        // and ends with both preview panels hidden.
        if (bean.type == ThemeConfigType.Backdrop)
        {
            ThemeThumbLoader.instance.GetThumbTexture(bean, ThemeConfigType.Backdrop, OnThumbnailCreated);
            contentText.text = "YOU GOT A NEW BACKGROUND.";
        }
        else if (bean.type == ThemeConfigType.MainTheme)
        {
            ThemeThumbLoader.instance.GetThumbTexture(bean, ThemeConfigType.MainTheme, OnThumbnailCreated);
            contentText.text = "YOU GOT A NEW THEME.";
        }
        backgroundPreviewPanel.SetActive(bean.type == ThemeConfigType.Backdrop);
        themePreviewPanel.SetActive(bean.type == ThemeConfigType.MainTheme);

        panelUse.SetActive(!isForceUse);
        panelForceUse.SetActive(isForceUse);

        base.Start();
    }

    protected override void OnDestroy()
    {
        // needDestroy is true only when the thumbnail was read from a cached image file rather
        // than from an asset bundle; if no thumbnail ever arrived, it stays false.
        if (needDestroy)
        {
            GameObject.Destroy(previewTexture);
        }
        base.OnDestroy();
    }

    public void OnClickButtonUse()
    {
        // Any bean that is not a Backdrop is stored and applied as a theme.
        if (bean.type == ThemeConfigType.Backdrop)
        {
            Prefs.Instance.SetInt("selected_background", bean.id);
            // Using the award consumes one unseen count, not below zero (the picker may have cleared
            // it during the deal), and notifies badge listeners.
            Prefs.Instance.SetInt("unseen_new_backdrop_count", System.Math.Max(0, Prefs.Instance.GetInt("unseen_new_backdrop_count") - 1));
            Notification.Publisher.Instance.Publish("unseen_backdrop_change", null);
            // string.Concat turns the numeric id into the string passed to ChangeConfig.
            GameTheme.instance.ChangeConfig(ThemeConfigType.Backdrop, string.Concat(bean.id));
            AppUtils.Upload101WithTab("solitaire_background_use", string.Empty, (int)bean.tab);
        }
        else
        {
            Prefs.Instance.SetInt("selected_theme", bean.id);

            Prefs.Instance.SetInt("unseen_new_theme_count", System.Math.Max(0, Prefs.Instance.GetInt("unseen_new_theme_count") - 1));
            Notification.Publisher.Instance.Publish("unseen_theme_change", null);
            GameTheme.instance.ChangeConfig(ThemeConfigType.MainTheme, string.Concat(bean.id));
            AppUtils.Upload101WithTab("solitaire_theme_use", string.Empty, (int)bean.tab);
        }
        Prefs.Instance.Save();
        Dismiss();
    }

    void OnThumbnailCreated(Texture2D tex, bool needDestroy)
    {
        if (bean.type == ThemeConfigType.Backdrop)
        {
            backgroundPreviewPanel.transform.Find("Image").GetComponent<RawImage>().texture = tex;
        }
        else if (bean.type == ThemeConfigType.MainTheme)
        {
            themePreviewPanel.transform.Find("Image").GetComponent<RawImage>().texture = tex;
        }
        previewTexture = tex;
        this.needDestroy = needDestroy;
        
    }

    public void OnClickButtonCancel()
    {
        Dismiss();
    }

}
