/*
 * Shows the time left until a configured end date, refreshing the text five times a second from a
 * coroutine that runs for as long as the component does.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TextCountDownControl : MonoBehaviour {

	[SerializeField]
	Text text;
	[SerializeField]
	string endDateString;

	DateTime endDate;

	public TextCountDownControl () {
	}

	void Start()
	{
		endDate = DateTime.Parse(StringUtils.RetrieveString(endDateString));
		StartCoroutine(CountDown());
	}
	
	IEnumerator CountDown() {
		while (true) {
			text.text = string.Format("Remaining: {0}", GetCurrentResult());
			yield return new WaitForSeconds(0.2f);
		}
	}
	
	string GetCurrentResult() {
		DateTime now = DateTime.Now;
		if (now.CompareTo(endDate) < 0)
		{
			TimeSpan diff = endDate.Subtract(now);
			// Minutes are dropped: 1 day 5 h 59 min shows "1 days 5 hours", and once the end date
			// has passed it shows zeros.
			return string.Format("{0} days {1} hours", diff.Days, diff.Hours);
		}
		return string.Format("0 days 0 hours");
	}
}
