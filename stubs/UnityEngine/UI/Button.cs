// Part of the engine stand-in: stands in for UnityEngine.UI.Button.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    public class Button : Selectable, IPointerClickHandler {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>A left click on an active, enabled, interactable button invokes onClick.</summary>
        public virtual void OnPointerClick(PointerEventData eventData) {
            if (eventData.button != PointerEventData.InputButton.Left || !this.IsActive() || !this.IsInteractable()) {
                return;
            }
            this.onClick.Invoke();
        }
    }
}
