// Stand-in for the avatar library's humanoid DNA: one value per named body gene, each 0.5 until set.
namespace UMA
{
	public class UMADnaHumanoid
	{
		private static readonly string[] names =
		{
			"height", "headSize", "headWidth", "neckThickness", "armLength", "forearmLength", "armWidth", "forearmWidth",
			"handsSize", "feetSize", "legSeparation", "upperMuscle", "lowerMuscle", "upperWeight", "lowerWeight", "legsSize",
			"belly", "waist", "gluteusSize", "earsSize", "earsPosition", "earsRotation", "noseSize", "noseCurve",
			"noseWidth", "noseInclination", "nosePosition", "nosePronounced", "noseFlatten", "chinSize", "chinPronounced", "chinPosition",
			"mandibleSize", "jawsSize", "jawsPosition", "cheekSize", "cheekPosition", "lowCheekPronounced", "lowCheekPosition", "foreheadSize",
			"foreheadPosition", "lipsSize", "mouthSize", "eyeRotation", "eyeSize", "breastSize", "muscle", "weight"
		};

		private readonly float[] values = new float[names.Length];

		public UMADnaHumanoid()
		{
			for (int i = 0; i < values.Length; i++)
			{
				values[i] = 0.5f;
			}
		}

		public string[] Names
		{
			get { return names; }
		}

		public float[] Values
		{
			get { return values; }
		}

		public int Count
		{
			get { return names.Length; }
		}

		public void SetValue(int _idx, float _value)
		{
			values[_idx] = _value;
		}

		// The split upper/lower muscle and weight genes were replaced by "muscle" and "weight".
		public bool GetUsed(int _idx)
		{
			return _idx < 11 || _idx > 14;
		}
	}
}
