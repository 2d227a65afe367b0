// Stand-in for the engine's UnityEngine.Vector2Int: real integer arithmetic, nothing rendered.
namespace UnityEngine
{
	public struct Vector2Int
	{
		public int x;
		public int y;

		public Vector2Int(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public static implicit operator Vector2(Vector2Int v)
		{
			return new Vector2(v.x, v.y);
		}
	}
}
