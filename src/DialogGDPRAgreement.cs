/*
 * First consent prompt, reporting top priority and not back-cancelable. It sends 4408 on start,
 * agrees on positive, and on negative swaps itself for DialogDisagree.
 */
using UnityEngine;

public class DialogGDPRAgreement : DialogController {

	override public bool backCancelable
	{
		get
		{
			return false;
		}
	}

	override public bool isTopPriority
	{
		get
		{
			return true;
		}
	}

	override protected void Start()
	{
		base.Start();
		AppUtils.SendHostMessage(4408, 0, 0);
	}

	public void OnClickPositive()
	{
		GDPRController.Instance.PerformGDPRAgree();
		Dismiss();
	}

	public void OnClickNagetive()
	{
		GameObject dialog = DialogManager.Instance.LoadDialog("DialogDisagree");
		DialogManager.Instance.ShowDialog(dialog);
		Dismiss();
	}

	public void OnClickMore()
	{
		// Asks the host to open the privacy page.
		AppUtils.SendHostMessage(4105, 0, 0, "http://cdn.example/games/privacy.html");
	}
}
