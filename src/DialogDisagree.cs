/*
 * Second consent prompt: positive agrees, while negative starts deletion with the guide flag and
 * leaves the dialog open.
 */
using UnityEngine;

public class DialogDisagree : DialogController {

	override public bool backCancelable
	{
		get
		{
			return false;
		}
	}

	public void OnClickPositive()
	{
		GDPRController.Instance.PerformGDPRAgree();
		Dismiss();
	}
	
	public void OnClickNagetive()
	{
		GDPRController.Instance.PerformGDPRDisgree(true);
	}
}
