// Part of the engine stand-in: stands in for UnityEngine.UI.Text.
namespace UnityEngine.UI {
    public class Text : MaskableGraphic {
        [SerializeField] private string m_Text = "";

        public string text {
            get { return this.m_Text; }
            set { this.m_Text = value ?? ""; }
        }
    }
}
