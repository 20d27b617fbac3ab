// Part of the engine stand-in: stands in for UnityEngine.UI.Toggle.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    public class Toggle : Selectable, IPointerClickHandler {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> {
        }

        public ToggleGroup group;
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] private bool m_IsOn;

        /// <summary>
        /// Setting a new value fires onValueChanged. In a group that does not allow switching off, the
        /// only toggle on stays on; turning one on turns the group's others off first.
        /// </summary>
        public bool isOn {
            get { return this.m_IsOn; }
            set {
                if (value == this.m_IsOn) {
                    return;
                }
                ToggleGroup g = this.group != null && this.IsActive() ? this.group : null;
                if (!value && g != null && !g.allowSwitchOff && !g.AnyTogglesOn(this)) {
                    return;
                }
                this.m_IsOn = value;
                if (value && g != null) {
                    g.NotifyToggleOn(this);
                }
                this.onValueChanged.Invoke(value);
            }
        }

        /// <summary>A left click on an active, enabled, interactable toggle flips it.</summary>
        public virtual void OnPointerClick(PointerEventData eventData) {
            if (eventData.button != PointerEventData.InputButton.Left || !this.IsActive() || !this.IsInteractable()) {
                return;
            }
            this.isOn = !this.isOn;
        }
    }
}
