// Engine stand-in: UnityEngine.RectTransform, with Unity's anchor/offset relations as plain values.
namespace UnityEngine {
    public class RectTransform : Transform {
        [SerializeField] internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta {
            get { return this.m_SizeDelta; }
            set { this.m_SizeDelta = value; this.hasChanged = true; }
        }

        Rect ParentRect {
            get { return this.m_Parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f); }
        }

        /// <summary>The point in the parent's rect the anchoredPosition is measured from.</summary>
        Vector2 AnchorReference {
            get {
                Rect r = this.ParentRect;
                return r.min + Vector2.Scale(r.size, this.m_AnchorMin + Vector2.Scale(this.m_AnchorMax - this.m_AnchorMin, this.m_Pivot));
            }
        }

        public Vector2 anchoredPosition {
            get { return (Vector2)this.m_LocalPosition - this.AnchorReference; }
            set {
                Vector2 p = this.AnchorReference + value;
                this.localPosition = new Vector3(p.x, p.y, this.m_LocalPosition.z);
            }
        }

        /// <summary>Local rect around the pivot: sizeDelta plus the anchors' share of the parent's size.</summary>
        public Rect rect {
            get {
                Vector2 size = this.m_SizeDelta + Vector2.Scale(this.ParentRect.size, this.m_AnchorMax - this.m_AnchorMin);
                return new Rect(-this.m_Pivot.x * size.x, -this.m_Pivot.y * size.y, size.x, size.y);
            }
        }

        /// <summary>Lower-left corner relative to the lower-left anchor; setting it keeps offsetMax.</summary>
        public Vector2 offsetMin {
            get { return this.anchoredPosition - Vector2.Scale(this.m_SizeDelta, this.m_Pivot); }
            set {
                Vector2 d = value - this.offsetMin;
                this.sizeDelta = this.m_SizeDelta - d;
                this.anchoredPosition += Vector2.Scale(d, Vector2.one - this.m_Pivot);
            }
        }

        /// <summary>Upper-right corner relative to the upper-right anchor; setting it keeps offsetMin.</summary>
        public Vector2 offsetMax {
            get { return this.anchoredPosition + Vector2.Scale(this.m_SizeDelta, Vector2.one - this.m_Pivot); }
            set {
                Vector2 d = value - this.offsetMax;
                this.sizeDelta = this.m_SizeDelta + d;
                this.anchoredPosition += Vector2.Scale(d, this.m_Pivot);
            }
        }

        /// <summary>The rect's corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray) {
            Rect r = this.rect;
            fourCornersArray[0] = this.TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = this.TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = this.TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = this.TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }
    }
}
