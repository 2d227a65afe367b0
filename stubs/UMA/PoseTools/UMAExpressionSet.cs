// Stand-in for the avatar library's UMAExpressionSet: a face pose asset.
using UnityEngine;

namespace UMA.PoseTools
{
	public class UMAExpressionSet : ScriptableObject
	{
	}
}
