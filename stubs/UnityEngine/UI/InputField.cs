// Part of the engine stand-in: stands in for UnityEngine.UI.InputField (text the player types).
namespace UnityEngine.UI {
    public class InputField : Selectable {
        [SerializeField] private string m_Text = "";

        public string text {
            get { return this.m_Text; }
            set { this.m_Text = value ?? ""; }
        }
    }
}
