/*
 * Sends AppUtils.Upload101 with values set in the inspector, on start, on button click or both, as
 * the events array lists.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Upload101On : MonoBehaviour {

	public enum Event
	{
		OnStart,
		OnClicked,
	}

	[Serializable]
	public struct Stats
	{
		public string operationCode;
		public string statisticsObject;
		public string entrance;
		public string tab;
	}

	[SerializeField]
	Event[] events;
	[SerializeField]
	Stats[] statistics;

	public Upload101On ()
	{
	}

	void Start()
	{
		// events and statistics are parallel arrays: the index of the first OnStart entry picks
		// the Stats row, so statistics needs at least as many rows.
		int startEventIdx = Array.IndexOf(events, Event.OnStart);
		if (startEventIdx >= 0 && startEventIdx < events.Length)
		{
			AppUtils.Upload101(
				statistics[startEventIdx].operationCode,
				statistics[startEventIdx].statisticsObject,
				statistics[startEventIdx].entrance,
				statistics[startEventIdx].tab, true);
		}

		int onclickEventIdx = Array.IndexOf(events, Event.OnClicked);
		if (onclickEventIdx >= 0 && onclickEventIdx < events.Length)
		{
			Button button = GetComponent<Button>();
			// Without a Button component, the OnClicked entry does nothing.
			if (button != null)
			{
				// Uploads again on every click.
				button.onClick.AddListener(
					delegate {
					AppUtils.Upload101(
						statistics[onclickEventIdx].operationCode,
						statistics[onclickEventIdx].statisticsObject,
						statistics[onclickEventIdx].entrance,
						statistics[onclickEventIdx].tab, true);
					});
			}
		}
	}
}
