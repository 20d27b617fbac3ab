// Part of the engine stand-in: stands in for UnityEngine.Sprite (a rectangle of a texture).
namespace UnityEngine {
    public sealed class Sprite : Object {
        [SerializeField] private Rect m_Rect;
        [SerializeField] private Vector2 m_Pivot;
        [SerializeField] private float m_PixelsPerUnit = 100f;

        private Sprite() {
        }

        /// <summary>pivot is relative to the rect (0..1), as in Unity.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) {
            var sprite = new Sprite();
            sprite.m_Rect = rect;
            sprite.m_Pivot = pivot;
            sprite.m_PixelsPerUnit = pixelsPerUnit;
            return sprite;
        }

        /// <summary>The sprite's extent in local units, around its pivot.</summary>
        public Bounds bounds {
            get {
                Vector3 size = new Vector3(this.m_Rect.width / this.m_PixelsPerUnit, this.m_Rect.height / this.m_PixelsPerUnit, 0f);
                Vector3 center = new Vector3((0.5f - this.m_Pivot.x) * size.x, (0.5f - this.m_Pivot.y) * size.y, 0f);
                return new Bounds(center, size);
            }
        }
    }
}
