// Replacement for the noise library's CurveControlPoint: one input/output pair of a CurveOutput.
namespace LibNoise.Modifiers
{
	public struct CurveControlPoint
	{
		public double Input;
		public double Output;
	}
}
