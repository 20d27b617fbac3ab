// Part of the engine stand-in: stands in for UnityEngine.BoxCollider2D.
namespace UnityEngine {
    public sealed class BoxCollider2D : Collider2D {
        public Vector2 size = Vector2.one;

        /// <summary>The box of the given size around the offset, scaled and placed by the transform.</summary>
        public override Bounds bounds {
            get {
                Vector3 scale = this.transform.lossyScale;
                return new Bounds(this.transform.TransformPoint(this.offset),
                    new Vector3(Mathf.Abs(this.size.x * scale.x), Mathf.Abs(this.size.y * scale.y), 0f));
            }
        }
    }
}
