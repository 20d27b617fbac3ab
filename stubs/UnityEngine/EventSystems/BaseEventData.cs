// Part of the engine stand-in: UnityEngine.EventSystems.BaseEventData, the data every UI event carries.
namespace UnityEngine.EventSystems {
    /// <summary>The data of an event sent by the event system.</summary>
    public class BaseEventData {
        public BaseEventData(EventSystem eventSystem) {
            this.eventSystem = eventSystem;
        }

        public EventSystem eventSystem { get; private set; }
    }
}
