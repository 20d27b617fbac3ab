// Part of the engine stand-in: UnityEngine.EventSystems.BaseEventData, the data every UI event carries.
namespace UnityEngine.EventSystems {
    /// <summary>The data of an event sent by the event system.</summary>
    public class BaseEventData {
        public BaseEventData(EventSystem eventSystem) {
            this.eventSystem = eventSystem;
        }

        public EventSystem eventSystem { get; private set; }

        /// <summary>Whether a handler marked the event as used.</summary>
        public bool used { get; private set; }

        public void Use() {
            this.used = true;
        }
    }
}
