// Stand-in for the engine's UnityEngine.RectInt: real integer rectangle maths, nothing rendered.
using System;

namespace UnityEngine
{
	public struct RectInt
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
	}
}
