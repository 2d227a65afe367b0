// Stand-in for the engine's UnityEngine.TextureFormat.
namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		R16 = 9,
		RFloat = 18,
		RGBAFloat = 20
	}
}
