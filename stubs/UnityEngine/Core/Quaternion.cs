// Engine stand-in: UnityEngine.Quaternion. An all-zero quaternion (default or new Quaternion(0,0,0,0))
// acts as identity, as the scripts use it that way.
using System;

namespace UnityEngine {
    public struct Quaternion : IEquatable<Quaternion> {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        /// <summary>Identity in place of the all-zero value.</summary>
        internal Quaternion Sane {
            get { return this.x == 0f && this.y == 0f && this.z == 0f && this.w == 0f ? identity : this; }
        }

        public Quaternion normalized {
            get {
                Quaternion q = this.Sane;
                // Only the exact all-zero value becomes identity here, and any other magnitude is
                // divided by, however small; Unity's normalized also returns identity when the
                // magnitude is below Mathf.Epsilon.
                float m = (float)Math.Sqrt(Dot(q, q));
                return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
            }
        }

        /// <summary>Degrees, Unity's order: z, then x, then y; each in [0, 360).</summary>
        public Vector3 eulerAngles {
            get {
                Quaternion q = this.normalized;
                float r12 = 2f * (q.y * q.z - q.w * q.x);
                float ex, ey, ez;
                if (Math.Abs(r12) < 0.999999f) {
                    ex = (float)Math.Asin(-r12);
                    ey = (float)Math.Atan2(2f * (q.x * q.z + q.w * q.y), 1f - 2f * (q.x * q.x + q.y * q.y));
                    ez = (float)Math.Atan2(2f * (q.x * q.y + q.w * q.z), 1f - 2f * (q.x * q.x + q.z * q.z));
                } else {
                    ex = r12 < 0f ? Mathf.PI / 2f : -Mathf.PI / 2f;
                    ey = (float)Math.Atan2(-2f * (q.x * q.z - q.w * q.y), 1f - 2f * (q.y * q.y + q.z * q.z));
                    ez = 0f;
                }
                return new Vector3(Wrap(ex * Mathf.Rad2Deg), Wrap(ey * Mathf.Rad2Deg), Wrap(ez * Mathf.Rad2Deg));
            }
            set { this = Euler(value); }
        }

        static float Wrap(float degrees) {
            float d = degrees % 360f;
            if (d < 0f) d += 360f;
            return d >= 359.9999f ? 0f : d;
        }

        public static Quaternion Euler(float x, float y, float z) {
            return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
        }

        public static Quaternion Euler(Vector3 euler) {
            return Euler(euler.x, euler.y, euler.z);
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis) {
            Vector3 n = axis.normalized;
            if (n.sqrMagnitude == 0f) return identity;
            double half = angle * Mathf.Deg2Rad * 0.5;
            float s = (float)Math.Sin(half);
            return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
        }

        public static Quaternion Inverse(Quaternion q) {
            q = q.Sane;
            float n = Dot(q, q);
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        public static float Dot(Quaternion a, Quaternion b) {
            return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) {
            a = a.Sane;
            b = b.Sane;
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v) {
            q = q.Sane;
            // v + 2w(u x v) + 2u x (u x v), u = (x, y, z)
            Vector3 u = new Vector3(q.x, q.y, q.z);
            Vector3 t = Vector3.Cross(u, v) * 2f;
            return v + t * q.w + Vector3.Cross(u, t);
        }

        public static bool operator ==(Quaternion a, Quaternion b) {
            return Dot(a.Sane, b.Sane) > 0.999999f;
        }

        public static bool operator !=(Quaternion a, Quaternion b) {
            return !(a == b);
        }

        public bool Equals(Quaternion other) { return this.x.Equals(other.x) && this.y.Equals(other.y) && this.z.Equals(other.z) && this.w.Equals(other.w); }
        public override bool Equals(object other) { return other is Quaternion q && this.Equals(q); }
        public override int GetHashCode() { return HashCode.Combine(this.x, this.y, this.z, this.w); }
        public override string ToString() { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", this.x, this.y, this.z, this.w); }
    }
}
