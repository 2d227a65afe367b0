// Replacement for the noise library's RotateInput modifier: samples its source at the point
// rotated by the x, y and z angles (degrees).
using System;

namespace LibNoise.Modifiers
{
	public class RotateInput : IModule
	{
		public IModule SourceModule;
		private double m00, m01, m02, m10, m11, m12, m20, m21, m22;

		public RotateInput(IModule _sourceModule, double _xAngle, double _yAngle, double _zAngle)
		{
			SourceModule = _sourceModule;
			SetAngles(_xAngle, _yAngle, _zAngle);
		}

		// The rotation is Rz * Ry * Rx.
		public void SetAngles(double _xAngle, double _yAngle, double _zAngle)
		{
			double cx = Math.Cos(_xAngle * Math.PI / 180), sx = Math.Sin(_xAngle * Math.PI / 180);
			double cy = Math.Cos(_yAngle * Math.PI / 180), sy = Math.Sin(_yAngle * Math.PI / 180);
			double cz = Math.Cos(_zAngle * Math.PI / 180), sz = Math.Sin(_zAngle * Math.PI / 180);
			m00 = cz * cy;
			m01 = cz * sy * sx - sz * cx;
			m02 = cz * sy * cx + sz * sx;
			m10 = sz * cy;
			m11 = sz * sy * sx + cz * cx;
			m12 = sz * sy * cx - cz * sx;
			m20 = -sy;
			m21 = cy * sx;
			m22 = cy * cx;
		}

		public double GetValue(double x, double y, double z)
		{
			return SourceModule.GetValue(m00 * x + m01 * y + m02 * z, m10 * x + m11 * y + m12 * z, m20 * x + m21 * y + m22 * z);
		}
	}
}
