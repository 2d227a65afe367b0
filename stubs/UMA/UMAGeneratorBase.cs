// Stand-in for the avatar library's UMAGeneratorBase: a scene component that builds the avatars queued on it.
using UnityEngine;

namespace UMA
{
	public abstract class UMAGeneratorBase : MonoBehaviour
	{
		public abstract void addDirtyUMA(UMAData _umaData);

		public bool IsDedicatedServer;
	}
}
