// Engine stand-in: UnityEngine.Color.
using System;

namespace UnityEngine {
    public struct Color : IEquatable<Color> {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        /// <summary>
        /// Only white here; Unity also offers black, clear, red and others.
        /// </summary>
        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }

        public static bool operator ==(Color a, Color b) {
            float dr = a.r - b.r, dg = a.g - b.g, db = a.b - b.b, da = a.a - b.a;
            return dr * dr + dg * dg + db * db + da * da < 9.99999944E-11f;
        }
        public static bool operator !=(Color a, Color b) { return !(a == b); }

        public bool Equals(Color other) { return this.r.Equals(other.r) && this.g.Equals(other.g) && this.b.Equals(other.b) && this.a.Equals(other.a); }
        public override bool Equals(object other) { return other is Color c && this.Equals(c); }
        public override int GetHashCode() { return HashCode.Combine(this.r, this.g, this.b, this.a); }
        public override string ToString() { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", this.r, this.g, this.b, this.a); }
    }
}
