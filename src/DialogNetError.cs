/*
 * Retry prompt after a failed deletion: positive repeats the deletion with the stored guide flag.
 */
using UnityEngine;

public class DialogNetError : DialogController {

	public bool isGuide;

	public void OnClickNagetive()
	{
		Dismiss();
	}

	public void OnClickPositive()
	{
		GDPRController.Instance.PerformGDPRDisgree(isGuide);
		Dismiss();
	}
}
