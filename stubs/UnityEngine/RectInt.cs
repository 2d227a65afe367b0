// Stand-in for the engine's UnityEngine.RectInt: real integer rectangle maths, nothing rendered.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct RectInt : IEquatable<RectInt>
	{
		public int x;
		public int y;
		public int width;
		public int height;

		public RectInt(int xMin, int yMin, int width, int height)
		{
			x = xMin;
			y = yMin;
			this.width = width;
			this.height = height;
		}

		public RectInt(Vector2Int position, Vector2Int size)
		{
			x = position.x;
			y = position.y;
			width = size.x;
			height = size.y;
		}

		public int xMin
		{
			get { return Math.Min(x, x + width); }
			set
			{
				int oldMax = xMax;
				x = value;
				width = oldMax - x;
			}
		}

		public int yMin
		{
			get { return Math.Min(y, y + height); }
			set
			{
				int oldMax = yMax;
				y = value;
				height = oldMax - y;
			}
		}

		public int xMax
		{
			get { return Math.Max(x, x + width); }
			set { width = value - x; }
		}

		public int yMax
		{
			get { return Math.Max(y, y + height); }
			set { height = value - y; }
		}

		public Vector2Int position
		{
			get { return new Vector2Int(x, y); }
			set
			{
				x = value.x;
				y = value.y;
			}
		}

		public Vector2Int size
		{
			get { return new Vector2Int(width, height); }
			set
			{
				width = value.x;
				height = value.y;
			}
		}

		public Vector2 center => new Vector2(x + width / 2f, y + height / 2f);

		public Vector2Int min
		{
			get { return new Vector2Int(xMin, yMin); }
			set
			{
				xMin = value.x;
				yMin = value.y;
			}
		}

		public Vector2Int max
		{
			get { return new Vector2Int(xMax, yMax); }
			set
			{
				xMax = value.x;
				yMax = value.y;
			}
		}

		public bool Contains(Vector2Int position)
		{
			return position.x >= xMin && position.y >= yMin && position.x < xMax && position.y < yMax;
		}

		public bool Overlaps(RectInt other)
		{
			return other.xMin < xMax && other.xMax > xMin && other.yMin < yMax && other.yMax > yMin;
		}

		public bool Equals(RectInt other)
		{
			return x == other.x && y == other.y && width == other.width && height == other.height;
		}

		public override bool Equals(object other)
		{
			return other is RectInt && Equals((RectInt)other);
		}

		public override int GetHashCode()
		{
			return x ^ (width << 2) ^ (y >> 2) ^ (height >> 1);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "(x:{0}, y:{1}, width:{2}, height:{3})", x, y, width, height);
		}
	}
}
