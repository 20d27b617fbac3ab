// Engine stand-in: UnityEngine.Bounds (an axis-aligned box).
using System;

namespace UnityEngine {
    public struct Bounds : IEquatable<Bounds> {
        Vector3 m_Center, m_Extents;

        public Bounds(Vector3 center, Vector3 size) {
            this.m_Center = center;
            this.m_Extents = size * 0.5f;
        }

        public Vector3 center { get { return this.m_Center; } set { this.m_Center = value; } }
        public Vector3 size { get { return this.m_Extents * 2f; } set { this.m_Extents = value * 0.5f; } }
        public Vector3 extents { get { return this.m_Extents; } set { this.m_Extents = value; } }
        public Vector3 min { get { return this.m_Center - this.m_Extents; } set { this.SetMinMax(value, this.max); } }
        public Vector3 max { get { return this.m_Center + this.m_Extents; } set { this.SetMinMax(this.min, value); } }

        public void SetMinMax(Vector3 min, Vector3 max) {
            this.m_Extents = (max - min) * 0.5f;
            this.m_Center = min + this.m_Extents;
        }

        public bool Contains(Vector3 point) {
            Vector3 lo = this.min, hi = this.max;
            return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
        }

        public bool Intersects(Bounds other) {
            Vector3 lo = this.min, hi = this.max, olo = other.min, ohi = other.max;
            return lo.x <= ohi.x && hi.x >= olo.x && lo.y <= ohi.y && hi.y >= olo.y && lo.z <= ohi.z && hi.z >= olo.z;
        }

        public void Encapsulate(Vector3 point) {
            this.SetMinMax(Vector3.Min(this.min, point), Vector3.Max(this.max, point));
        }

        public void Encapsulate(Bounds bounds) {
            this.Encapsulate(bounds.min);
            this.Encapsulate(bounds.max);
        }

        public void Expand(float amount) {
            this.m_Extents += new Vector3(amount, amount, amount) * 0.5f;
        }

        public Vector3 ClosestPoint(Vector3 point) {
            return Vector3.Max(this.min, Vector3.Min(this.max, point));
        }

        public static bool operator ==(Bounds a, Bounds b) { return a.m_Center == b.m_Center && a.m_Extents == b.m_Extents; }
        public static bool operator !=(Bounds a, Bounds b) { return !(a == b); }

        public bool Equals(Bounds other) { return this.m_Center.Equals(other.m_Center) && this.m_Extents.Equals(other.m_Extents); }
        public override bool Equals(object other) { return other is Bounds b && this.Equals(b); }
        public override int GetHashCode() { return HashCode.Combine(this.m_Center, this.m_Extents); }
        public override string ToString() { return "Center: " + this.m_Center + ", Extents: " + this.m_Extents; }
    }
}
