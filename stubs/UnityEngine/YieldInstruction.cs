// Stand-in for the engine's coroutine yield instructions, stepped by EngineLoop.
namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		public readonly float seconds;

		public WaitForSeconds(float _seconds)
		{
			seconds = _seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		public bool isDone;
	}
}
