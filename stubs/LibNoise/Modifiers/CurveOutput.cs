// Replacement for the noise library's CurveOutput modifier: maps its source through a cubic curve
// that passes through the control points (sorted by input).
using System.Collections.Generic;

namespace LibNoise.Modifiers
{
	public class CurveOutput : IModule
	{
		public IModule SourceModule;
		public List<CurveControlPoint> ControlPoints = new List<CurveControlPoint>();

		public CurveOutput(IModule _sourceModule)
		{
			SourceModule = _sourceModule;
		}

		public double GetValue(double x, double y, double z)
		{
			double v = SourceModule.GetValue(x, y, z);
			if (ControlPoints.Count == 0)
			{
				return v;
			}
			List<CurveControlPoint> points = new List<CurveControlPoint>(ControlPoints);
			points.Sort((a, b) => a.Input.CompareTo(b.Input));
			int i = 0;
			while (i < points.Count && points[i].Input <= v)
			{
				i++;
			}
			int i1 = Clamp(i - 1, points.Count);
			int i2 = Clamp(i, points.Count);
			if (i1 == i2)
			{
				return points[i1].Output;
			}
			double t = (v - points[i1].Input) / (points[i2].Input - points[i1].Input);
			double p0 = points[Clamp(i1 - 1, points.Count)].Output;
			double p1 = points[i1].Output;
			double p2 = points[i2].Output;
			double p3 = points[Clamp(i2 + 1, points.Count)].Output;
			// Catmull-Rom through p1 and p2.
			return 0.5 * (2 * p1 + (p2 - p0) * t + (2 * p0 - 5 * p1 + 4 * p2 - p3) * t * t + (3 * p1 - p0 - 3 * p2 + p3) * t * t * t);
		}

		private static int Clamp(int _i, int _count)
		{
			return _i < 0 ? 0 : (_i >= _count ? _count - 1 : _i);
		}
	}
}
