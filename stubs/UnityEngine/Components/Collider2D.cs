// Part of the engine stand-in: stands in for UnityEngine.Collider2D (the shape the pointer hits).
namespace UnityEngine {
    public class Collider2D : Behaviour {
        public Vector2 offset;

        /// <summary>The world box of the shape; a bare collider is a point at its offset.</summary>
        public virtual Bounds bounds {
            get { return new Bounds(this.transform.TransformPoint(this.offset), Vector3.zero); }
        }
    }
}
