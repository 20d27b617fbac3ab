// Part of the engine stand-in: stands in for UnityEngine.Sprite (a rectangle of a texture).
namespace UnityEngine {
    public sealed class Sprite : Object {
        [SerializeField] private Texture2D m_Texture;
        [SerializeField] private Rect m_Rect;
        [SerializeField] private Vector2 m_Pivot;
        [SerializeField] private float m_PixelsPerUnit = 100f;

        private Sprite() {
        }

        /// <summary>pivot is relative to the rect (0..1), as in Unity.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) {
            var sprite = new Sprite();
            sprite.m_Texture = texture;
            sprite.m_Rect = rect;
            sprite.m_Pivot = pivot;
            sprite.m_PixelsPerUnit = pixelsPerUnit;
            return sprite;
        }

        public Texture2D texture {
            get { return this.m_Texture; }
        }

        public Rect rect {
            get { return this.m_Rect; }
        }

        /// <summary>In pixels from the rect's corner, as in Unity.</summary>
        public Vector2 pivot {
            get { return new Vector2(this.m_Pivot.x * this.m_Rect.width, this.m_Pivot.y * this.m_Rect.height); }
        }

        public float pixelsPerUnit {
            get { return this.m_PixelsPerUnit; }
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
