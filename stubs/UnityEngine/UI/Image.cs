// Part of the engine stand-in: stands in for UnityEngine.UI.Image.
namespace UnityEngine.UI {
    public class Image : MaskableGraphic {
        public Sprite sprite;
        [SerializeField] private float m_FillAmount = 1f;

        /// <summary>The shown part of a filled image, 0 to 1.</summary>
        public float fillAmount {
            get { return this.m_FillAmount; }
            set { this.m_FillAmount = Mathf.Clamp01(value); }
        }
    }
}
