/*
 * Runs a consent flow driven by numbered messages to the host: Start sends 4407, and the host's
 * reply comes back through HandleGDPRMessage, which shows the agreement dialog when arg1 is 1. The
 * dialogs call PerformGDPRAgree or PerformGDPRDisgree. The latter shows a waiting dialog until
 * reply 4499 replaces it with DialogDelete or DialogNetError. The instance is kept across scene
 * loads.
 */
using UnityEngine;

public class GDPRController : MonoBehaviour {

	static GDPRController sInstance = null;

	DialogDeletingData m_DeletingDialog;

	bool isCancelByGuide = true;

	public GDPRController() {
	
	}

	void Awake()
	{
		sInstance = this;
		DontDestroyOnLoad(this);
	}
	
	// Use this for initialization
	void Start () {
		CheckGDPR();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public static GDPRController Instance
	{
		get
		{
			if (sInstance == null)
			{
				GameObject go = new GameObject("GDPRController");
				// AddComponent runs Awake, which sets sInstance before it is returned.
				go.AddComponent<GDPRController>();
			}
			
			return sInstance;
		}
	}

	public void CheckGDPR()
	{
		AppUtils.SendHostMessage(4407, 0, 0);
	}

	public void ShowAgreementDialog()
	{
		GameObject dialog = DialogManager.Instance.LoadDialog("DialogGDPRAgreement");
		DialogManager.Instance.ShowDialog(dialog);
	}

	public void PerformGDPRDisgree(bool isGuide)
	{
		// Kept so that a failed reply can hand the same flag to DialogNetError for a retry.
		isCancelByGuide = isGuide;
		GameObject dialog = DialogManager.Instance.LoadDialog("DialogDeletingData");
		m_DeletingDialog = DialogManager.Instance.ShowDialog(dialog) as DialogDeletingData;
		// arg1 is 1 when isGuide is true and 2 otherwise.
		AppUtils.SendHostMessage(4405, isGuide ? 1 : 2, 0);
	}

	public void PerformGDPRAgree()
	{
		GameObject dialog = DialogManager.Instance.LoadDialog("DialogAgree");
		DialogManager.Instance.ShowDialog(dialog);
		AppUtils.SendHostMessage(4404, 0, 0);
	}

	public void HandleGDPRMessage(string msgStr)
	{
		Message msg = Message.Obtain(msgStr);

		switch (msg.what)
		{
			case 4407:
			{
				bool result = msg.arg1 == 1;
				if (result)
				{
					ShowAgreementDialog();
					// Recorded only when the reply is positive.
					Prefs.Instance.SetBool("under_gdpr", true);
					Prefs.Instance.Save();
				}
				break;
			}
			case 4499:
			{
				if (m_DeletingDialog != null)
				{
					m_DeletingDialog.Dismiss();
					m_DeletingDialog = null;
				}

				if (msg.arg1 == 1)
				{
					GameObject dialog = DialogManager.Instance.LoadDialog("DialogDelete");
					DialogManager.Instance.ShowDialog(dialog);
				}
				else
				{
					GameObject dialog = DialogManager.Instance.LoadDialog("DialogNetError");
					DialogNetError netErrorDialog = DialogManager.Instance.ShowDialog(dialog) as DialogNetError;
					netErrorDialog.isGuide = isCancelByGuide;
				}
				break;
			}
			default:
				break;
		}
	}
}
