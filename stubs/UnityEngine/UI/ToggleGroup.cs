// Part of the engine stand-in: stands in for UnityEngine.UI.ToggleGroup (at most one toggle on).
using System.Collections.Generic;

namespace UnityEngine.UI {
    public class ToggleGroup : MonoBehaviour {
        public bool allowSwitchOff;

        /// <summary>Turns the group's other active toggles off.</summary>
        internal void NotifyToggleOn(Toggle toggle) {
            foreach (Toggle t in this.Toggles()) {
                if (t != toggle) {
                    t.isOn = false;
                }
            }
        }

        /// <summary>Whether a toggle of the group other than the given one is on.</summary>
        internal bool AnyTogglesOn(Toggle except) {
            foreach (Toggle t in this.Toggles()) {
                if (t != except && t.isOn) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>The active, enabled toggles that name this group, in its hierarchy.</summary>
        private List<Toggle> Toggles() {
            var list = new List<Toggle>();
            foreach (Toggle t in this.transform.root.GetComponentsInChildren<Toggle>()) {
                if (t.group == this && t.enabled) {
                    list.Add(t);
                }
            }
            return list;
        }
    }
}
