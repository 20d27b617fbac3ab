/*
 * Shows or hides its game object by whether the preference values tied to its configured events
 * sum above zero. This is checked in Start and again whenever one of those events is published.
 */
using UnityEngine;

public class IndicatorController : MonoBehaviour {
    [SerializeField]
	private Notification.SimpleCheckEvent[] _events;

    #region Unity
    /// <summary>
    /// The handlers are registered here and removed in OnDestroy rather than on enable and disable,
    /// so they still run while the object is hidden and can show it again.
    /// </summary>
    private void Awake()
    {
        for(int i = 0; i < _events.Length; i++) {
            Notification.Publisher.Instance.Register(Notification.Events.EventNames[(int)_events[i]], this.OnReceiveUnseenItemNotification);
        }
    }

    void Start()
    {
        gameObject.SetActive(CheckPref());
    }
    #endregion


    private void OnDestroy()
    {
        for (int i = 0; i < _events.Length; i++) {
            Notification.Publisher.Instance.Unregister(Notification.Events.EventNames[(int)_events[i]], this.OnReceiveUnseenItemNotification);
        }
    }

    private void OnReceiveUnseenItemNotification(string eventKey, object eventData)
    {
        gameObject.SetActive( CheckPref() );
    }

    private bool CheckPref()
    {
        int prefSum = 0;
        for(int i = 0; i < _events.Length; i++) {
            prefSum += Prefs.Instance.GetInt(Notification.Events.PrefKeysToCheck[(int)_events[i]]);
        }

        // Values 0 and 2 sum to 2, so the object shows; with no events or all zeros it hides.
        return prefSum > 0;
    }
}
