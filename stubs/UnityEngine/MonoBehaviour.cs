// Stand-in for the engine's UnityEngine.MonoBehaviour: its messages (Awake, OnEnable, Start,
// Update, LateUpdate, OnDisable, OnDestroy) and coroutines are run by EngineLoop.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;

		internal bool started;

		public Coroutine StartCoroutine(IEnumerator _routine)
		{
			return EngineLoop.StartCoroutine(this, _routine);
		}
	}
}
