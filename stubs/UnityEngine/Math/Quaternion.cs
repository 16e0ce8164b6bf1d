// Stand-in for the Unity engine: Quaternion (math value type).
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Rotation with Unity's conventions: Euler angles are in degrees and applied in Z, X, Y order
    /// (q = qY * qX * qZ); eulerAngles returns each angle in [0, 360); == compares by dot product.
    /// </summary>
    [Serializable]
    public struct Quaternion : IEquatable<Quaternion>
    {
        public const float kEpsilon = 1E-06f;

        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0:
                        return x;
                    case 1:
                        return y;
                    case 2:
                        return z;
                    case 3:
                        return w;
                    default:
                        throw new IndexOutOfRangeException("Invalid Quaternion index!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0:
                        x = value;
                        break;
                    case 1:
                        y = value;
                        break;
                    case 2:
                        z = value;
                        break;
                    case 3:
                        w = value;
                        break;
                    default:
                        throw new IndexOutOfRangeException("Invalid Quaternion index!");
                }
            }
        }

        public static Quaternion identity
        {
            get { return new Quaternion(0f, 0f, 0f, 1f); }
        }

        /// <summary>The rotation as Euler angles in degrees, each in [0, 360); setting it is Euler(value).</summary>
        public Vector3 eulerAngles
        {
            get { return ToEulerDegrees(this); }
            set { this = Euler(value); }
        }

        public Quaternion normalized
        {
            get { return Normalize(this); }
        }

        public void Normalize()
        {
            this = Normalize(this);
        }

        public static Quaternion Normalize(Quaternion q)
        {
            float mag = (float)Math.Sqrt(Dot(q, q));
            if (mag < Mathf.Epsilon)
            {
                return identity;
            }
            return new Quaternion(q.x / mag, q.y / mag, q.z / mag, q.w / mag);
        }

        public void Set(float newX, float newY, float newZ, float newW)
        {
            x = newX;
            y = newY;
            z = newZ;
            w = newW;
        }

        public static Quaternion Inverse(Quaternion rotation)
        {
            float n = Dot(rotation, rotation);
            if (n < Mathf.Epsilon)
            {
                return identity;
            }
            return new Quaternion(-rotation.x / n, -rotation.y / n, -rotation.z / n, rotation.w / n);
        }

        public static float Dot(Quaternion a, Quaternion b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        }

        /// <summary>Rotation of z degrees around Z, then x around X, then y around Y.</summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            double hx = x * Mathf.Deg2Rad * 0.5;
            double hy = y * Mathf.Deg2Rad * 0.5;
            double hz = z * Mathf.Deg2Rad * 0.5;
            double sx = Math.Sin(hx);
            double cx = Math.Cos(hx);
            double sy = Math.Sin(hy);
            double cy = Math.Cos(hy);
            double sz = Math.Sin(hz);
            double cz = Math.Cos(hz);
            // qY * qX * qZ written out.
            return new Quaternion(
                (float)(cy * sx * cz + sy * cx * sz),
                (float)(sy * cx * cz - cy * sx * sz),
                (float)(cy * cx * sz - sy * sx * cz),
                (float)(cy * cx * cz + sy * sx * sz));
        }

        public static Quaternion Euler(Vector3 euler)
        {
            return Euler(euler.x, euler.y, euler.z);
        }

        public static Quaternion LookRotation(Vector3 forward)
        {
            return LookRotation(forward, Vector3.up);
        }

        /// <summary>
        /// Rotation whose +Z points along forward and whose +Y is as close to upwards as possible.
        /// Zero forward gives identity; forward parallel to upwards falls back to the shortest turn from +Z.
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            double fx = forward.x;
            double fy = forward.y;
            double fz = forward.z;
            double fMag = Math.Sqrt(fx * fx + fy * fy + fz * fz);
            if (fMag < Vector3.kEpsilon)
            {
                // A zero forward vector returns identity here without any message, while Unity
                // also logs "Look rotation viewing vector is zero" before returning identity.
                return identity;
            }
            fx /= fMag;
            fy /= fMag;
            fz /= fMag;

            // right = upwards x forward
            double rx = upwards.y * fz - upwards.z * fy;
            double ry = upwards.z * fx - upwards.x * fz;
            double rz = upwards.x * fy - upwards.y * fx;
            double rMag = Math.Sqrt(rx * rx + ry * ry + rz * rz);
            if (rMag < Vector3.kEpsilon)
            {
                return FromForwardTo(fx, fy, fz);
            }
            rx /= rMag;
            ry /= rMag;
            rz /= rMag;

            // up = forward x right
            double ux = fy * rz - fz * ry;
            double uy = fz * rx - fx * rz;
            double uz = fx * ry - fy * rx;

            // Columns of the rotation matrix are right, up, forward.
            return FromMatrix(rx, ux, fx, ry, uy, fy, rz, uz, fz);
        }

        public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            double dot = (double)a.x * b.x + (double)a.y * b.y + (double)a.z * b.z + (double)a.w * b.w;
            double bx = b.x;
            double by = b.y;
            double bz = b.z;
            double bw = b.w;
            if (dot < 0.0)
            {
                dot = -dot;
                bx = -bx;
                by = -by;
                bz = -bz;
                bw = -bw;
            }
            double wa;
            double wb;
            if (dot > 0.9995)
            {
                wa = 1.0 - t;
                wb = t;
            }
            else
            {
                double theta = Math.Acos(Math.Min(dot, 1.0));
                double sinTheta = Math.Sin(theta);
                wa = Math.Sin((1.0 - t) * theta) / sinTheta;
                wb = Math.Sin(t * theta) / sinTheta;
            }
            Quaternion r = new Quaternion(
                (float)(a.x * wa + bx * wb),
                (float)(a.y * wa + by * wb),
                (float)(a.z * wa + bz * wb),
                (float)(a.w * wa + bw * wb));
            return Normalize(r);
        }

        /// <summary>Normalized linear interpolation along the shorter arc; t is clamped to [0, 1].</summary>
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            return LerpUnclamped(a, b, Mathf.Clamp01(t));
        }

        public static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            float sign = Dot(a, b) < 0f ? -1f : 1f;
            float s = 1f - t;
            Quaternion r = new Quaternion(
                a.x * s + b.x * sign * t,
                a.y * s + b.y * sign * t,
                a.z * s + b.z * sign * t,
                a.w * s + b.w * sign * t);
            return Normalize(r);
        }

        public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
        {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
        }

        /// <summary>Rotates the point by the rotation.</summary>
        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            float x2 = rotation.x * 2f;
            float y2 = rotation.y * 2f;
            float z2 = rotation.z * 2f;
            float xx = rotation.x * x2;
            float yy = rotation.y * y2;
            float zz = rotation.z * z2;
            float xy = rotation.x * y2;
            float xz = rotation.x * z2;
            float yz = rotation.y * z2;
            float wx = rotation.w * x2;
            float wy = rotation.w * y2;
            float wz = rotation.w * z2;
            Vector3 res;
            res.x = (1f - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z;
            res.y = (xy + wz) * point.x + (1f - (xx + zz)) * point.y + (yz - wx) * point.z;
            res.z = (xz - wy) * point.x + (yz + wx) * point.y + (1f - (xx + yy)) * point.z;
            return res;
        }

        /// <summary>True when the rotations are (almost) the same: dot product above 1 - kEpsilon.</summary>
        public static bool operator ==(Quaternion lhs, Quaternion rhs)
        {
            return Dot(lhs, rhs) > 1f - kEpsilon;
        }

        public static bool operator !=(Quaternion lhs, Quaternion rhs)
        {
            return !(lhs == rhs);
        }

        /// <summary>Exact, field-by-field equality (unlike ==).</summary>
        public override bool Equals(object other)
        {
            return other is Quaternion && Equals((Quaternion)other);
        }

        public bool Equals(Quaternion other)
        {
            return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
        }

        // Rotation matrix (row, column) to quaternion.
        private static Quaternion FromMatrix(double m00, double m01, double m02, double m10, double m11, double m12, double m20, double m21, double m22)
        {
            double trace = m00 + m11 + m22;
            double qx;
            double qy;
            double qz;
            double qw;
            if (trace > 0.0)
            {
                double s = Math.Sqrt(trace + 1.0) * 2.0;
                qw = 0.25 * s;
                qx = (m21 - m12) / s;
                qy = (m02 - m20) / s;
                qz = (m10 - m01) / s;
            }
            else if (m00 > m11 && m00 > m22)
            {
                double s = Math.Sqrt(1.0 + m00 - m11 - m22) * 2.0;
                qw = (m21 - m12) / s;
                qx = 0.25 * s;
                qy = (m01 + m10) / s;
                qz = (m02 + m20) / s;
            }
            else if (m11 > m22)
            {
                double s = Math.Sqrt(1.0 + m11 - m00 - m22) * 2.0;
                qw = (m02 - m20) / s;
                qx = (m01 + m10) / s;
                qy = 0.25 * s;
                qz = (m12 + m21) / s;
            }
            else
            {
                double s = Math.Sqrt(1.0 + m22 - m00 - m11) * 2.0;
                qw = (m10 - m01) / s;
                qx = (m02 + m20) / s;
                qy = (m12 + m21) / s;
                qz = 0.25 * s;
            }
            return Normalize(new Quaternion((float)qx, (float)qy, (float)qz, (float)qw));
        }

        // Shortest rotation taking +Z onto the given unit vector.
        private static Quaternion FromForwardTo(double fx, double fy, double fz)
        {
            if (fz < -0.999999)
            {
                // Opposite direction: half turn around +Y.
                return new Quaternion(0f, 1f, 0f, 0f);
            }
            // axis = (0,0,1) x f = (-fy, fx, 0); q = (axis, 1 + dot) normalized.
            return Normalize(new Quaternion((float)(-fy), (float)fx, 0f, (float)(1.0 + fz)));
        }

        private static Vector3 ToEulerDegrees(Quaternion q)
        {
            double x = q.x;
            double y = q.y;
            double z = q.z;
            double w = q.w;
            double norm = x * x + y * y + z * z + w * w;
            double s = norm > 0.0 ? 2.0 / norm : 0.0;

            double m00 = 1.0 - s * (y * y + z * z);
            double m01 = s * (x * y - w * z);
            double m02 = s * (x * z + w * y);
            double m10 = s * (x * y + w * z);
            double m11 = 1.0 - s * (x * x + z * z);
            double m12 = s * (y * z - w * x);
            double m22 = 1.0 - s * (x * x + y * y);

            double ex;
            double ey;
            double ez;
            // Gimbal lock only when x is within about 0.03 degrees of +-90.
            if (m12 < 0.9999999)
            {
                if (m12 > -0.9999999)
                {
                    ex = Math.Asin(-m12);
                    ey = Math.Atan2(m02, m22);
                    ez = Math.Atan2(m10, m11);
                }
                else
                {
                    // Gimbal lock looking straight down: only y - z is defined.
                    ex = Math.PI * 0.5;
                    ey = Math.Atan2(m01, m00);
                    ez = 0.0;
                }
            }
            else
            {
                // Gimbal lock looking straight up: only y + z is defined.
                ex = -Math.PI * 0.5;
                ey = Math.Atan2(-m01, m00);
                ez = 0.0;
            }
            return new Vector3(MakePositive(ex), MakePositive(ey), MakePositive(ez));
        }

        // Radians to degrees in [0, 360), leaving values just below zero as they are, like Unity.
        private static float MakePositive(double radians)
        {
            double degrees = radians * (180.0 / Math.PI);
            const double negativeFlip = -0.0001 * (180.0 / Math.PI);
            const double positiveFlip = 360.0 + negativeFlip;
            if (degrees < negativeFlip)
            {
                degrees += 360.0;
            }
            else if (degrees > positiveFlip)
            {
                degrees -= 360.0;
            }
            // Adding +0 turns -0 into 0.
            return (float)(degrees + 0.0);
        }
    }
}
