// Stand-in of the game's script API (not the game): vectors and rotations.
// Rotations are Euler angles in degrees: X pitch, Y roll, Z yaw (heading); +Y is forward, +Z is up.
using System;
using System.Runtime.Serialization;

namespace GTA.Math
{
    public enum EulerRotationOrder { XYZ, YXZ }

    [DataContract]
    public struct Vector3 : IEquatable<Vector3>
    {
        [DataMember] public float X;
        [DataMember] public float Y;
        [DataMember] public float Z;

        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

        public static Vector3 Zero => new Vector3();
        public static Vector3 WorldUp => new Vector3(0, 0, 1);

        public float Length() => (float)System.Math.Sqrt(X * X + Y * Y + Z * Z);
        public float LengthSquared() => X * X + Y * Y + Z * Z;
        public void Normalize() => this = Normalized;
        public Vector3 Normalized { get { float l = Length(); return l == 0 ? Zero : this / l; } }
        public float DistanceTo(Vector3 p) => (p - this).Length();
        public float DistanceTo2D(Vector3 p) => (float)System.Math.Sqrt((p.X - X) * (p.X - X) + (p.Y - Y) * (p.Y - Y));

        public static float Dot(Vector3 a, Vector3 b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        public static Vector3 Cross(Vector3 a, Vector3 b) =>
            new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        private static Vector3 Project(Vector3 v, Vector3 onNormal)
        {
            float d = Dot(onNormal, onNormal);
            return d == 0 ? Zero : onNormal * (Dot(v, onNormal) / d);
        }
        public static Vector3 ProjectOnPlane(Vector3 v, Vector3 planeNormal) => v - Project(v, planeNormal);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.X, -a.Y, -a.Z);
        public static Vector3 operator *(Vector3 a, float s) => new Vector3(a.X * s, a.Y * s, a.Z * s);
        public static Vector3 operator *(float s, Vector3 a) => a * s;
        public static Vector3 operator /(Vector3 a, float s) => new Vector3(a.X / s, a.Y / s, a.Z / s);
        public static bool operator ==(Vector3 a, Vector3 b) => a.Equals(b);
        public static bool operator !=(Vector3 a, Vector3 b) => !a.Equals(b);
        public static explicit operator Vector2(Vector3 v) => new Vector2(v.X, v.Y);

        public bool Equals(Vector3 o) => X == o.X && Y == o.Y && Z == o.Z;
        public override bool Equals(object o) => o is Vector3 v && Equals(v);
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
        public override string ToString() => $"X:{X} Y:{Y} Z:{Z}";
    }

    public struct Vector2
    {
        public float X;
        public float Y;

        public Vector2(float x, float y) { X = x; Y = y; }

        public float Length() => (float)System.Math.Sqrt(X * X + Y * Y);
        public void Normalize()
        {
            float l = Length();
            if (l != 0) { X /= l; Y /= l; }
        }
        public static float Dot(Vector2 a, Vector2 b) => a.X * b.X + a.Y * b.Y;
    }

    public struct Quaternion
    {
        public float X, Y, Z, W;

        public Quaternion(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }

        /// <summary>
        /// This is private in the stub, whereas the script API's Quaternion.RotationAxis is public.
        /// Both normalize the axis and take the angle in radians.
        /// </summary>
        private static Quaternion RotationAxis(Vector3 axis, float radians)
        {
            axis = axis.Normalized;
            float s = (float)System.Math.Sin(radians / 2);
            return new Quaternion(axis.X * s, axis.Y * s, axis.Z * s, (float)System.Math.Cos(radians / 2));
        }

        /// <summary>Rotation from Euler degrees, applied Y, then X, then Z (order YXZ).</summary>
        public static Quaternion Euler(Vector3 degrees)
        {
            const float r = (float)(System.Math.PI / 180);
            return RotationAxis(Vector3.WorldUp, degrees.Z * r)
                * RotationAxis(new Vector3(1, 0, 0), degrees.X * r)
                * RotationAxis(new Vector3(0, 1, 0), degrees.Y * r);
        }

        /// <summary>Rotation whose +Y axis points along forward and +Z as near as possible to up.</summary>
        public static Quaternion LookRotation(Vector3 forward, Vector3 up)
        {
            Vector3 f = forward.Normalized;
            Vector3 r = Vector3.Cross(f, up).Normalized;
            if (r == Vector3.Zero) r = Vector3.Cross(f, System.Math.Abs(f.Z) < 0.99f ? Vector3.WorldUp : new Vector3(1, 0, 0)).Normalized;
            Vector3 u = Vector3.Cross(r, f);
            // Columns of the rotation matrix: r, f, u.
            float m00 = r.X, m01 = f.X, m02 = u.X, m10 = r.Y, m11 = f.Y, m12 = u.Y, m20 = r.Z, m21 = f.Z, m22 = u.Z;
            float trace = m00 + m11 + m22;
            if (trace > 0)
            {
                float s = (float)System.Math.Sqrt(trace + 1) * 2;
                return new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, s / 4);
            }
            if (m00 > m11 && m00 > m22)
            {
                float s = (float)System.Math.Sqrt(1 + m00 - m11 - m22) * 2;
                return new Quaternion(s / 4, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
            }
            if (m11 > m22)
            {
                float s = (float)System.Math.Sqrt(1 + m11 - m00 - m22) * 2;
                return new Quaternion((m01 + m10) / s, s / 4, (m12 + m21) / s, (m02 - m20) / s);
            }
            float t = (float)System.Math.Sqrt(1 + m22 - m00 - m11) * 2;
            return new Quaternion((m02 + m20) / t, (m12 + m21) / t, t / 4, (m10 - m01) / t);
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            t = System.Math.Max(0, System.Math.Min(1, t));
            float cos = a.X * b.X + a.Y * b.Y + a.Z * b.Z + a.W * b.W;
            if (cos < 0) { b = new Quaternion(-b.X, -b.Y, -b.Z, -b.W); cos = -cos; }
            float wa = 1 - t, wb = t;
            if (cos < 0.9995f)
            {
                double angle = System.Math.Acos(cos), sin = System.Math.Sin(angle);
                wa = (float)(System.Math.Sin((1 - t) * angle) / sin);
                wb = (float)(System.Math.Sin(t * angle) / sin);
            }
            var q = new Quaternion(a.X * wa + b.X * wb, a.Y * wa + b.Y * wb, a.Z * wa + b.Z * wb, a.W * wa + b.W * wb);
            float l = (float)System.Math.Sqrt(q.X * q.X + q.Y * q.Y + q.Z * q.Z + q.W * q.W);
            return new Quaternion(q.X / l, q.Y / l, q.Z / l, q.W / l);
        }

        /// <summary>Euler degrees of this rotation for the given order (the order in which the axes apply).</summary>
        public Vector3 ToEuler(EulerRotationOrder order = EulerRotationOrder.YXZ)
        {
            float xx = X * X, yy = Y * Y, zz = Z * Z;
            float m00 = 1 - 2 * (yy + zz), m01 = 2 * (X * Y - Z * W), m02 = 2 * (X * Z + Y * W);
            float m10 = 2 * (X * Y + Z * W), m11 = 1 - 2 * (xx + zz), m12 = 2 * (Y * Z - X * W);
            float m20 = 2 * (X * Z - Y * W), m21 = 2 * (Y * Z + X * W), m22 = 1 - 2 * (xx + yy);
            double x, y, z;
            if (order == EulerRotationOrder.YXZ)
            {
                // R = Rz * Rx * Ry
                x = System.Math.Asin(Clamp(m21));
                y = System.Math.Atan2(-m20, m22);
                z = System.Math.Atan2(-m01, m11);
            }
            else
            {
                // R = Rz * Ry * Rx
                y = System.Math.Asin(Clamp(-m20));
                x = System.Math.Atan2(m21, m22);
                z = System.Math.Atan2(m10, m00);
            }
            const double d = 180 / System.Math.PI;
            return new Vector3((float)(x * d), (float)(y * d), (float)(z * d));
        }

        private static float Clamp(float v) => System.Math.Max(-1, System.Math.Min(1, v));

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.W * b.X + a.X * b.W + a.Y * b.Z - a.Z * b.Y,
            a.W * b.Y - a.X * b.Z + a.Y * b.W + a.Z * b.X,
            a.W * b.Z + a.X * b.Y - a.Y * b.X + a.Z * b.W,
            a.W * b.W - a.X * b.X - a.Y * b.Y - a.Z * b.Z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var u = new Vector3(q.X, q.Y, q.Z);
            Vector3 t = Vector3.Cross(u, v) * 2;
            return v + t * q.W + Vector3.Cross(u, t);
        }
    }
}
