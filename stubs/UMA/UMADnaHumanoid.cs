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

		// The genes by name, as the character creator sets them.
		public float height { get { return values[0]; } set { values[0] = value; } }
		public float headSize { get { return values[1]; } set { values[1] = value; } }
		public float headWidth { get { return values[2]; } set { values[2] = value; } }
		public float neckThickness { get { return values[3]; } set { values[3] = value; } }
		public float armLength { get { return values[4]; } set { values[4] = value; } }
		public float forearmLength { get { return values[5]; } set { values[5] = value; } }
		public float armWidth { get { return values[6]; } set { values[6] = value; } }
		public float forearmWidth { get { return values[7]; } set { values[7] = value; } }
		public float handsSize { get { return values[8]; } set { values[8] = value; } }
		public float feetSize { get { return values[9]; } set { values[9] = value; } }
		public float legSeparation { get { return values[10]; } set { values[10] = value; } }
		public float upperMuscle { get { return values[11]; } set { values[11] = value; } }
		public float lowerMuscle { get { return values[12]; } set { values[12] = value; } }
		public float upperWeight { get { return values[13]; } set { values[13] = value; } }
		public float lowerWeight { get { return values[14]; } set { values[14] = value; } }
		public float legsSize { get { return values[15]; } set { values[15] = value; } }
		public float belly { get { return values[16]; } set { values[16] = value; } }
		public float waist { get { return values[17]; } set { values[17] = value; } }
		public float gluteusSize { get { return values[18]; } set { values[18] = value; } }
		public float earsSize { get { return values[19]; } set { values[19] = value; } }
		public float earsPosition { get { return values[20]; } set { values[20] = value; } }
		public float earsRotation { get { return values[21]; } set { values[21] = value; } }
		public float noseSize { get { return values[22]; } set { values[22] = value; } }
		public float noseCurve { get { return values[23]; } set { values[23] = value; } }
		public float noseWidth { get { return values[24]; } set { values[24] = value; } }
		public float noseInclination { get { return values[25]; } set { values[25] = value; } }
		public float nosePosition { get { return values[26]; } set { values[26] = value; } }
		public float nosePronounced { get { return values[27]; } set { values[27] = value; } }
		public float noseFlatten { get { return values[28]; } set { values[28] = value; } }
		public float chinSize { get { return values[29]; } set { values[29] = value; } }
		public float chinPronounced { get { return values[30]; } set { values[30] = value; } }
		public float chinPosition { get { return values[31]; } set { values[31] = value; } }
		public float mandibleSize { get { return values[32]; } set { values[32] = value; } }
		public float jawsSize { get { return values[33]; } set { values[33] = value; } }
		public float jawsPosition { get { return values[34]; } set { values[34] = value; } }
		public float cheekSize { get { return values[35]; } set { values[35] = value; } }
		public float cheekPosition { get { return values[36]; } set { values[36] = value; } }
		public float lowCheekPronounced { get { return values[37]; } set { values[37] = value; } }
		public float lowCheekPosition { get { return values[38]; } set { values[38] = value; } }
		public float foreheadSize { get { return values[39]; } set { values[39] = value; } }
		public float foreheadPosition { get { return values[40]; } set { values[40] = value; } }
		public float lipsSize { get { return values[41]; } set { values[41] = value; } }
		public float mouthSize { get { return values[42]; } set { values[42] = value; } }
		public float eyeRotation { get { return values[43]; } set { values[43] = value; } }
		public float eyeSize { get { return values[44]; } set { values[44] = value; } }
		public float breastSize { get { return values[45]; } set { values[45] = value; } }
	}
}
