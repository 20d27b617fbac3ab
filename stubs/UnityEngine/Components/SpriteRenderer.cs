// Part of the engine stand-in: stands in for UnityEngine.SpriteRenderer.
namespace UnityEngine {
    public sealed class SpriteRenderer : Renderer {
        public Sprite sprite;
        public Color color = Color.white;
        public SpriteDrawMode drawMode;
        [SerializeField] private Vector2 m_Size;

        /// <summary>The drawn size in local units: the size set (in a view or by code), else the sprite's.</summary>
        public Vector2 size {
            get {
                if (this.m_Size == Vector2.zero && this.sprite != null) {
                    Vector3 s = this.sprite.bounds.size;
                    return new Vector2(s.x, s.y);
                }
                return this.m_Size;
            }
            set { this.m_Size = value; }
        }

        public Bounds bounds {
            get {
                Vector2 s = this.size;
                Vector3 scale = this.transform.lossyScale;
                Vector3 center = this.sprite != null ? this.sprite.bounds.center : Vector3.zero;
                return new Bounds(this.transform.TransformPoint(center),
                    new Vector3(Mathf.Abs(s.x * scale.x), Mathf.Abs(s.y * scale.y), 0f));
            }
        }
    }
}
