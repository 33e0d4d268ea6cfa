// Stand-in for the Unity engine (UnityEngine.Quaternion), written from the project's callers.
using System;

namespace UnityEngine
{
    // Unity's conventions: left-handed, angles in degrees, Euler order Z then X then Y.
    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        private const double Deg2Rad = Math.PI / 180.0;
        private const double Rad2Deg = 180.0 / Math.PI;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        public static Quaternion Euler(float x, float y, float z)
        {
            Quaternion qx = AngleAxis(x, new Vector3(1f, 0f, 0f));
            Quaternion qy = AngleAxis(y, new Vector3(0f, 1f, 0f));
            Quaternion qz = AngleAxis(z, new Vector3(0f, 0f, 1f));
            return qy * qx * qz;
        }

        public static Quaternion Euler(Vector3 euler)
        {
            return Euler(euler.x, euler.y, euler.z);
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 n = axis.normalized;
            if (n.sqrMagnitude == 0f)
            {
                return identity;
            }
            double half = angle * Deg2Rad * 0.5;
            float s = (float)Math.Sin(half);
            return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
        }

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            Vector3 from = fromDirection.normalized;
            Vector3 to = toDirection.normalized;
            if (from.sqrMagnitude == 0f || to.sqrMagnitude == 0f)
            {
                return identity;
            }
            float dot = Vector3.Dot(from, to);
            if (dot < -0.999999f)
            {
                // Opposite directions: half a turn about any axis perpendicular to from.
                Vector3 axis = Vector3.Cross(new Vector3(1f, 0f, 0f), from);
                if (axis.sqrMagnitude < 1E-06f)
                {
                    axis = Vector3.Cross(new Vector3(0f, 1f, 0f), from);
                }
                return AngleAxis(180f, axis);
            }
            Vector3 c = Vector3.Cross(from, to);
            return Normalize(new Quaternion(c.x, c.y, c.z, 1f + dot));
        }

        public static Quaternion LookRotation(Vector3 forward)
        {
            return LookRotation(forward, new Vector3(0f, 1f, 0f));
        }

        /// <summary>
        /// Internal in this stub, so code outside its assembly can reach only the one-argument
        /// overload, unlike Unity, where LookRotation with an up vector is public.
        /// </summary>
        internal static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 f = forward.normalized;
            if (f.sqrMagnitude == 0f)
            {
                return identity;
            }
            Vector3 r = Vector3.Cross(upwards, f);
            if (r.sqrMagnitude < 1E-12f)
            {
                // Looking along the up axis: the shortest turn from forward.
                return FromToRotation(new Vector3(0f, 0f, 1f), f);
            }
            r.Normalize();
            Vector3 u = Vector3.Cross(f, r);
            // Rotation matrix with columns r, u, f.
            float m00 = r.x, m01 = u.x, m02 = f.x;
            float m10 = r.y, m11 = u.y, m12 = f.y;
            float m20 = r.z, m21 = u.z, m22 = f.z;
            float trace = m00 + m11 + m22;
            Quaternion q;
            if (trace > 0f)
            {
                float s = (float)Math.Sqrt(trace + 1f) * 2f;
                q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
            }
            else if (m00 > m11 && m00 > m22)
            {
                float s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f;
                q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
            }
            else if (m11 > m22)
            {
                float s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f;
                q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
            }
            else
            {
                float s = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f;
                q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
            }
            return Normalize(q);
        }

        // Not called by the project; the Transform stand-in uses it for local Euler angles.
        public Vector3 eulerAngles
        {
            // Read-only in this stub, unlike Unity, where eulerAngles also has a setter that
            // replaces the rotation.
            get
            {
                float xx = x * x, yy = y * y, zz = z * z;
                float r12 = 2f * (y * z - w * x);
                float ex, ey, ez;
                if (r12 < -0.99999f || r12 > 0.99999f)
                {
                    // Gimbal lock: X is +-90 and the Z turn is folded into Y.
                    ex = r12 < 0f ? 90f : -90f;
                    float r00 = 1f - 2f * (yy + zz);
                    float r20 = 2f * (x * z - w * y);
                    ey = (float)(Math.Atan2(-r20, r00) * Rad2Deg);
                    ez = 0f;
                }
                else
                {
                    ex = (float)(Math.Asin(-r12) * Rad2Deg);
                    ey = (float)(Math.Atan2(2f * (x * z + w * y), 1f - 2f * (xx + yy)) * Rad2Deg);
                    ez = (float)(Math.Atan2(2f * (x * y + w * z), 1f - 2f * (xx + zz)) * Rad2Deg);
                }
                return new Vector3(Wrap360(ex), Wrap360(ey), Wrap360(ez));
            }
        }

        // Not called by the project; the Transform stand-in uses it for InverseTransformPoint.
        public static Quaternion Inverse(Quaternion rotation)
        {
            float n = rotation.x * rotation.x + rotation.y * rotation.y + rotation.z * rotation.z + rotation.w * rotation.w;
            if (n == 0f)
            {
                return identity;
            }
            return new Quaternion(-rotation.x / n, -rotation.y / n, -rotation.z / n, rotation.w / n);
        }

        public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
        {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            Vector3 q = new Vector3(rotation.x, rotation.y, rotation.z);
            Vector3 t = 2f * Vector3.Cross(q, point);
            return point + rotation.w * t + Vector3.Cross(q, t);
        }

        private static Quaternion Normalize(Quaternion q)
        {
            float m = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            if (m < 1E-12f)
            {
                return identity;
            }
            return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
        }

        private static float Wrap360(float angle)
        {
            angle %= 360f;
            if (angle < 0f)
            {
                angle += 360f;
            }
            // Rounding can leave a value a hair under 360.
            if (angle >= 359.9999f)
            {
                angle = 0f;
            }
            return angle;
        }

        public override string ToString()
        {
            return string.Format("({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
        }
    }
}
