/*
 * Its positive button does nothing, and it reports backCancelable as false.
 */
using UnityEngine;

public class DialogGDPRAgree : DialogController {

	override public bool backCancelable
	{
		get
		{
			return false;
		}
	}

	public void OnClickPositive()
	{

	}
}
