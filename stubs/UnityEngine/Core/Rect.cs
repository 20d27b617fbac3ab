// Engine stand-in: UnityEngine.Rect.
using System;

namespace UnityEngine {
    public struct Rect : IEquatable<Rect> {
        float m_X, m_Y, m_Width, m_Height;

        public Rect(float x, float y, float width, float height) {
            this.m_X = x;
            this.m_Y = y;
            this.m_Width = width;
            this.m_Height = height;
        }

        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) {
        }

        public float width { get { return this.m_Width; } set { this.m_Width = value; } }
        public float height { get { return this.m_Height; } set { this.m_Height = value; } }
        public Vector2 size { get { return new Vector2(this.m_Width, this.m_Height); } set { this.m_Width = value.x; this.m_Height = value.y; } }

        /// <summary>Setting a side keeps the opposite side where it is.</summary>
        public float xMin { get { return Math.Min(this.m_X, this.m_X + this.m_Width); } set { float xmax = this.xMax; this.m_X = value; this.m_Width = xmax - value; } }
        public float yMin { get { return Math.Min(this.m_Y, this.m_Y + this.m_Height); } set { float ymax = this.yMax; this.m_Y = value; this.m_Height = ymax - value; } }
        public float xMax { get { return Math.Max(this.m_X, this.m_X + this.m_Width); } set { this.m_Width = value - this.m_X; } }
        public float yMax { get { return Math.Max(this.m_Y, this.m_Y + this.m_Height); } set { this.m_Height = value - this.m_Y; } }
        public Vector2 min { get { return new Vector2(this.xMin, this.yMin); } set { this.xMin = value.x; this.yMin = value.y; } }

        public bool Overlaps(Rect other) {
            return other.xMax > this.xMin && other.xMin < this.xMax && other.yMax > this.yMin && other.yMin < this.yMax;
        }

        public bool Equals(Rect other) { return this.m_X.Equals(other.m_X) && this.m_Y.Equals(other.m_Y) && this.m_Width.Equals(other.m_Width) && this.m_Height.Equals(other.m_Height); }
        public override bool Equals(object other) { return other is Rect r && this.Equals(r); }
        public override int GetHashCode() { return HashCode.Combine(this.m_X, this.m_Y, this.m_Width, this.m_Height); }
        public override string ToString() { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", this.m_X, this.m_Y, this.m_Width, this.m_Height); }
    }
}
