// Stand-in for the avatar library's ExpressionPlayer: one value per face pose, animates nothing.
using UnityEngine;

namespace UMA.PoseTools
{
	public class ExpressionPlayer : MonoBehaviour
	{
		public static readonly string[] PoseNames =
		{
			"neckUp_Down", "neckLeft_Right", "headUp_Down", "headLeft_Right", "jawOpen_Close", "jawLeft_Right",
			"leftEyeOpen_Close", "rightEyeOpen_Close", "browsIn", "leftBrowUp_Down", "rightBrowUp_Down",
			"leftMouthSmile_Frown", "rightMouthSmile_Frown", "cheekPuff_Squint"
		};

		private float[] values = new float[PoseNames.Length];

		public float[] Values
		{
			get { return (float[])values.Clone(); }
			set { values = (float[])value.Clone(); }
		}

		public void Reset()
		{
			values = new float[PoseNames.Length];
		}
	}
}
