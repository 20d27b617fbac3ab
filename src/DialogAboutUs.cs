/*
 * About dialog. Start fills the version label and loads the launcher icon at the RawImage's size,
 * and OnDestroy frees whatever texture the icon holds before the base teardown. The link buttons
 * send host message 4105 with one of the URL constants, OnClickGooglePlay sends 4106 with no
 * string, and the support button loads and shows the redeem-code dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogAboutUs : DialogController
{
    public const string URL_FACEBOOK = "https://www.facebook.com/ExampleStudioPage/";
    public const string URL_AD_CHOICE = "https://m.facebook.com/ads/audience_network/?_rdr";
    public const string URL_POLICY = "http://cdn.example/games/privacy.html";

    [SerializeField]
    Text m_versionMsg;
    [SerializeField]
    RawImage appIcon;

	// Use this for initialization
	protected override void Start () {
        base.Start();
        string versionName = AppUtils.VERSION_NAME;
        int versionCode = AppUtils.VERSION_CODE;
        // For a version name 1.2 and version code 12, the label reads V1.2 (12).
        versionName = "V" + versionName + " (" + versionCode + ")";
        this.m_versionMsg.text = versionName;
        appIcon.texture = AppUtils.ReadNativeImage("ic_launcher", (int)appIcon.rectTransform.sizeDelta.x,
            (int)appIcon.rectTransform.sizeDelta.y);
    }

    protected override void OnDestroy()
    {
        if (appIcon.texture)
        {
            GameObject.Destroy(appIcon.texture);
        }
        base.OnDestroy();
    }
    public void OnClickSupport()
    {
        GameObject dialogGo = DialogManager.Instance.LoadDialog("DialogRedeemCode");
        DialogManager.Instance.ShowDialog(dialogGo);
    }
    
    public void OnClickFacebook()
    {
        AppUtils.SendHostMessage(4105, 0, 0, URL_FACEBOOK);
    }
    
    public void OnClickGooglePlay()
    {
        AppUtils.SendHostMessage(4106, 0, 0);
    }
    public void OnClickAdChoice()
    {
        AppUtils.SendHostMessage(4105, 0, 0, URL_AD_CHOICE);
    }
    public void OnClickPolicy()
    {
        AppUtils.SendHostMessage(4105, 0, 0, URL_POLICY);
    }


}
