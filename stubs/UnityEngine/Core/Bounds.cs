// Engine stand-in: UnityEngine.Bounds (an axis-aligned box).
using System;

namespace UnityEngine {
    /// <summary>
    /// No Contains, Encapsulate or Intersects here, unlike Unity's Bounds.
    /// </summary>
    public struct Bounds : IEquatable<Bounds> {
        Vector3 m_Center, m_Extents;

        public Bounds(Vector3 center, Vector3 size) {
            this.m_Center = center;
            this.m_Extents = size * 0.5f;
        }

        public Vector3 center { get { return this.m_Center; } set { this.m_Center = value; } }
        public Vector3 size { get { return this.m_Extents * 2f; } set { this.m_Extents = value * 0.5f; } }
        public Vector3 min { get { return this.m_Center - this.m_Extents; } set { this.SetMinMax(value, this.max); } }
        public Vector3 max { get { return this.m_Center + this.m_Extents; } set { this.SetMinMax(this.min, value); } }

        public void SetMinMax(Vector3 min, Vector3 max) {
            this.m_Extents = (max - min) * 0.5f;
            this.m_Center = min + this.m_Extents;
        }

        public static bool operator ==(Bounds a, Bounds b) { return a.m_Center == b.m_Center && a.m_Extents == b.m_Extents; }
        public static bool operator !=(Bounds a, Bounds b) { return !(a == b); }

        public bool Equals(Bounds other) { return this.m_Center.Equals(other.m_Center) && this.m_Extents.Equals(other.m_Extents); }
        public override bool Equals(object other) { return other is Bounds b && this.Equals(b); }
        public override int GetHashCode() { return HashCode.Combine(this.m_Center, this.m_Extents); }
        public override string ToString() { return "Center: " + this.m_Center + ", Extents: " + this.m_Extents; }
    }
}
