// Part of the engine stand-in: stands in for UnityEngine.Animator. A view lists the states of the
// controller, e.g. states=["MoveAcrossScreen:3:OnMoveAcrossScreenEnd", "Shining:1"]: name, length in
// seconds and, optionally, the animation event sent (SendMessage) when the clip ends.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine {
    /// <summary>
    /// One layer ("Base Layer"). The first listed state is the default one. A state runs for its length
    /// scaled by speed, then sends its event once and holds its last frame. The playing state is not
    /// serialized, so a copy starts in the default state, as Unity does.
    /// </summary>
    public sealed class Animator : Behaviour {
        public List<string> states = new List<string>();
        private float m_Speed = 1f;
        private string m_State;
        private float m_Time;
        private bool m_EventSent;

        public float speed {
            get { return this.m_Speed; }
            set { this.m_Speed = value; }
        }

        public int GetLayerIndex(string layerName) {
            return layerName == "Base Layer" ? 0 : -1;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) {
            if (this.Find(stateName) == null) {
                Debug.LogWarning("Animator.Play: state could not be found: " + stateName + " on " + this.name);
                return;
            }
            this.m_State = stateName;
            this.m_Time = float.IsInfinity(normalizedTime) ? 0f : normalizedTime * this.LengthOf(stateName);
            this.m_EventSent = false;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) {
            this.StartDefault();
            return new AnimatorStateInfo(this.LengthOf(this.m_State));
        }

        internal override void OnEngineFrame() {
            this.StartDefault();
            string[] state = this.Find(this.m_State);
            if (state == null) {
                return;
            }
            float length = this.LengthOf(this.m_State);
            this.m_Time = Mathf.Min(this.m_Time + Time.deltaTime * this.m_Speed, length);
            if (this.m_Time >= length && !this.m_EventSent) {
                this.m_EventSent = true;
                if (state.Length > 2 && state[2].Trim().Length > 0) {
                    this.gameObject.SendMessage(state[2].Trim(), SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        private void StartDefault() {
            if (this.m_State == null && this.states.Count > 0) {
                this.Play(this.states[0].Split(':')[0].Trim());
            }
        }

        private string[] Find(string stateName) {
            foreach (string s in this.states) {
                string[] parts = s.Split(':');
                if (parts[0].Trim() == stateName) {
                    return parts;
                }
            }
            return null;
        }

        private float LengthOf(string stateName) {
            string[] state = this.Find(stateName);
            return state != null && state.Length > 1 ? float.Parse(state[1], CultureInfo.InvariantCulture) : 0f;
        }
    }
}
