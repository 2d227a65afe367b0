// Stand-in for the avatar library's UMADynamicAvatar: owns an avatar's UMAData and hands it to its generator.
using UnityEngine;

namespace UMA
{
	public class UMADynamicAvatar : MonoBehaviour
	{
		public UMAData umaData;

		public UMAGeneratorBase umaGenerator;

		public RuntimeAnimatorController animationController;

		public void Initialize()
		{
			umaData = gameObject.GetComponent<UMAData>() ?? gameObject.AddComponent<UMAData>();
			umaData.umaRecipe = new UMAData.UMARecipe();
		}

		public void UpdateNewRace(bool _rebuild)
		{
			umaData.umaGenerator = umaGenerator;
			umaData.Dirty(true, true, true);
			umaGenerator.addDirtyUMA(umaData);
		}
	}
}
