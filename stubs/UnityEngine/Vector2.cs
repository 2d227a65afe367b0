// Stand-in for the engine's UnityEngine.Vector2: real arithmetic, nothing rendered.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Unity's Vector2 prints as its bracketed components; with no ToString override, this stub
	/// prints the type name.
	/// </summary>
	public struct Vector2 : IEquatable<Vector2>
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero => new Vector2(0f, 0f);
		public static Vector2 one => new Vector2(1f, 1f);
		public static Vector2 up => new Vector2(0f, 1f);
		public static Vector2 down => new Vector2(0f, -1f);
		public static Vector2 left => new Vector2(-1f, 0f);
		public static Vector2 right => new Vector2(1f, 0f);

		public float sqrMagnitude => x * x + y * y;

		public float magnitude => (float)Math.Sqrt(x * x + y * y);

		public Vector2 normalized
		{
			get
			{
				Vector2 v = this;
				v.Normalize();
				return v;
			}
		}

		public void Normalize()
		{
			float mag = magnitude;
			if (mag > 1E-05f)
			{
				x /= mag;
				y /= mag;
			}
			else
			{
				x = 0f;
				y = 0f;
			}
		}

		public static float Dot(Vector2 lhs, Vector2 rhs)
		{
			return lhs.x * rhs.x + lhs.y * rhs.y;
		}

		public static float Distance(Vector2 a, Vector2 b)
		{
			return (a - b).magnitude;
		}

		public static Vector2 operator +(Vector2 a, Vector2 b)
		{
			return new Vector2(a.x + b.x, a.y + b.y);
		}

		public static Vector2 operator -(Vector2 a, Vector2 b)
		{
			return new Vector2(a.x - b.x, a.y - b.y);
		}

		public static Vector2 operator *(Vector2 a, float d)
		{
			return new Vector2(a.x * d, a.y * d);
		}

		public static Vector2 operator /(Vector2 a, float d)
		{
			return new Vector2(a.x / d, a.y / d);
		}

		public static bool operator ==(Vector2 lhs, Vector2 rhs)
		{
			return (lhs - rhs).sqrMagnitude < 9.999999E-11f;
		}

		public static bool operator !=(Vector2 lhs, Vector2 rhs)
		{
			return !(lhs == rhs);
		}

		public bool Equals(Vector2 other)
		{
			return x.Equals(other.x) && y.Equals(other.y);
		}

		public override bool Equals(object other)
		{
			return other is Vector2 && Equals((Vector2)other);
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2);
		}
	}
}
