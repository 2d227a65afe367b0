// Stand-in for the engine's UnityEngine.LogType.
namespace UnityEngine
{
	public enum LogType
	{
		Error,
		Warning,
		Log,
		Exception
	}
}
