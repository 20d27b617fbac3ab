/*
 * Confirms cancelling consent: positive starts data deletion without the guide flag, then closes.
 */
using UnityEngine;

public class DialogCancelGDPR : DialogController {

	public void OnClickPositive()
	{
		GDPRController.Instance.PerformGDPRDisgree(false);
		Dismiss();
	}
	
	public void OnClickNagetive()
	{
		Dismiss();
	}
}
