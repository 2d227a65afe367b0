// Stand-in for the engine's UnityEngine.Quaternion: real rotation maths, nothing rendered.
using System;

namespace UnityEngine
{
	public struct Quaternion : IEquatable<Quaternion>
	{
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

		public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

		// Euler angles in degrees, applied z first, then x, then y.
		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		public Vector3 eulerAngles
		{
			get
			{
				// Rotation matrix entries of the unit quaternion, read back in the same z-x-y order Euler builds.
				Quaternion q = normalize(this);
				float m00 = 1f - 2f * (q.y * q.y + q.z * q.z);
				float m02 = 2f * (q.x * q.z + q.w * q.y);
				float m10 = 2f * (q.x * q.y + q.w * q.z);
				float m11 = 1f - 2f * (q.x * q.x + q.z * q.z);
				float m12 = 2f * (q.y * q.z - q.w * q.x);
				float m20 = 2f * (q.x * q.z - q.w * q.y);
				float m22 = 1f - 2f * (q.x * q.x + q.y * q.y);
				float ex = (float)Math.Asin(Mathf.Clamp(-m12, -1f, 1f));
				float ey;
				float ez;
				if (Math.Abs(m12) < 0.99999f)
				{
					ey = (float)Math.Atan2(m02, m22);
					ez = (float)Math.Atan2(m10, m11);
				}
				else
				{
					ey = (float)Math.Atan2(-m20, m00);
					ez = 0f;
				}
				return new Vector3(wrapDegrees(ex * Mathf.Rad2Deg), wrapDegrees(ey * Mathf.Rad2Deg), wrapDegrees(ez * Mathf.Rad2Deg));
			}
			set
			{
				this = Euler(value);
			}
		}

		private static float wrapDegrees(float angle)
		{
			angle %= 360f;
			if (angle < 0f)
			{
				angle += 360f;
			}
			return angle >= 360f ? 0f : angle;
		}

		private static Quaternion normalize(Quaternion q)
		{
			float mag = (float)Math.Sqrt(Dot(q, q));
			if (mag < Mathf.Epsilon)
			{
				return identity;
			}
			return new Quaternion(q.x / mag, q.y / mag, q.z / mag, q.w / mag);
		}

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			if (axis.sqrMagnitude < 1E-12f)
			{
				return identity;
			}
			axis = Vector3.Normalize(axis);
			float half = angle * Mathf.Deg2Rad * 0.5f;
			float s = (float)Math.Sin(half);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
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
			// v' = v + w * t + q x t, with t = 2 * (q x v).
			Vector3 q = new Vector3(rotation.x, rotation.y, rotation.z);
			Vector3 t = Vector3.Cross(q, point) * 2f;
			return point + t * rotation.w + Vector3.Cross(q, t);
		}

		public static float Dot(Quaternion a, Quaternion b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		}

		public static Quaternion Inverse(Quaternion rotation)
		{
			float sqr = Dot(rotation, rotation);
			if (sqr < Mathf.Epsilon)
			{
				return identity;
			}
			return new Quaternion(-rotation.x / sqr, -rotation.y / sqr, -rotation.z / sqr, rotation.w / sqr);
		}

		public static Quaternion LookRotation(Vector3 forward)
		{
			return LookRotation(forward, Vector3.up);
		}

		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			if (forward.sqrMagnitude < 1E-12f)
			{
				return identity;
			}
			Vector3 f = Vector3.Normalize(forward);
			Vector3 r = Vector3.Cross(upwards, f);
			if (r.sqrMagnitude < 1E-12f)
			{
				// Up is parallel to forward: take the shortest turn from the world's forward.
				return FromToRotation(Vector3.forward, f);
			}
			r = Vector3.Normalize(r);
			Vector3 u = Vector3.Cross(f, r);
			return fromBasis(r, u, f);
		}

		// Quaternion of the rotation matrix whose columns are r, u, f.
		private static Quaternion fromBasis(Vector3 r, Vector3 u, Vector3 f)
		{
			float trace = r.x + u.y + f.z;
			Quaternion q;
			if (trace > 0f)
			{
				float s = (float)Math.Sqrt(trace + 1f) * 2f;
				q = new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, 0.25f * s);
			}
			else if (r.x > u.y && r.x > f.z)
			{
				float s = (float)Math.Sqrt(1f + r.x - u.y - f.z) * 2f;
				q = new Quaternion(0.25f * s, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
			}
			else if (u.y > f.z)
			{
				float s = (float)Math.Sqrt(1f + u.y - r.x - f.z) * 2f;
				q = new Quaternion((u.x + r.y) / s, 0.25f * s, (f.y + u.z) / s, (f.x - r.z) / s);
			}
			else
			{
				float s = (float)Math.Sqrt(1f + f.z - r.x - u.y) * 2f;
				q = new Quaternion((f.x + r.z) / s, (f.y + u.z) / s, 0.25f * s, (r.y - u.x) / s);
			}
			return normalize(q);
		}

		public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
		{
			Vector3 axis = Vector3.Cross(fromDirection, toDirection);
			float angle = Vector3.Angle(fromDirection, toDirection);
			if (axis.sqrMagnitude < 1E-12f)
			{
				if (angle < 90f)
				{
					return identity;
				}
				// Opposite directions: turn half way round any axis perpendicular to the start.
				axis = Vector3.Cross(fromDirection, Vector3.right);
				if (axis.sqrMagnitude < 1E-12f)
				{
					axis = Vector3.Cross(fromDirection, Vector3.up);
				}
			}
			return AngleAxis(angle, axis);
		}

		public bool Equals(Quaternion other)
		{
			return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
		}

		public override bool Equals(object other)
		{
			return other is Quaternion && Equals((Quaternion)other);
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
		}
	}
}
