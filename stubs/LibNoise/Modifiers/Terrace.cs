// Replacement for the noise library's Terrace modifier: flattens its source into steps between
// the control points (sorted), the steps curving the other way when InvertTerraces is set.
using System.Collections.Generic;

namespace LibNoise.Modifiers
{
	public class Terrace : IModule
	{
		public IModule SourceModule;
		public List<double> ControlPoints = new List<double>();
		public bool InvertTerraces;

		public Terrace(IModule _sourceModule)
		{
			SourceModule = _sourceModule;
		}

		public double GetValue(double x, double y, double z)
		{
			double v = SourceModule.GetValue(x, y, z);
			if (ControlPoints.Count < 2)
			{
				return v;
			}
			List<double> points = new List<double>(ControlPoints);
			points.Sort();
			int i = 0;
			while (i < points.Count && points[i] <= v)
			{
				i++;
			}
			int i1 = i - 1 < 0 ? 0 : (i - 1 >= points.Count ? points.Count - 1 : i - 1);
			int i2 = i >= points.Count ? points.Count - 1 : i;
			if (i1 == i2)
			{
				return points[i1];
			}
			double lo = points[i1];
			double hi = points[i2];
			double t = (v - lo) / (hi - lo);
			if (InvertTerraces)
			{
				double tmp = lo;
				lo = hi;
				hi = tmp;
				t = 1 - t;
			}
			t *= t;
			return lo + (hi - lo) * t;
		}
	}
}
