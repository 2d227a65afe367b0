// Stand-in for the avatar library's UMAGenerator, the scene's generator with the zombies' animation controller.
using UnityEngine;

namespace UMA
{
	public class UMAGenerator : UMAGeneratorBuiltin
	{
		public new static UMAGenerator Instance;

		public RuntimeAnimatorController zombieController;

		protected override void Awake()
		{
			base.Awake();
			Instance = this;
		}
	}
}
