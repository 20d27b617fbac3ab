/*
 * Quits the app when its negative button is pressed.
 */
using UnityEngine;

public class DialogDelete : DialogController {

	public void OnClickNagetive()
	{
		Application.Quit();
	}
}
