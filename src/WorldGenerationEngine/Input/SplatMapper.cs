/*
 * Combines four modules into one, using y as a channel index from 0 to 3 and sampling the chosen
 * module at y 0. GetColor reads all four channels into a Color, passing its y argument as z.
 */
namespace WorldGenerationEngine.Input
{
	using UnityEngine;

	public class SplatMapper : LibNoise.IModule
	{
		public LibNoise.IModule SourceModuleR;
		public LibNoise.IModule SourceModuleG;
		public LibNoise.IModule SourceModuleB;
		public LibNoise.IModule SourceModuleA;

		public Color GetColor(float x, float y)
		{
			return new Color((float)this.GetValue(x, 0, y), (float)this.GetValue(x, 1, y), (float)this.GetValue(x, 2, y), (float)this.GetValue(x, 3, y));
		}

		public double GetValue(double x, double y, double z)
		{
			if (y == 0 && this.SourceModuleR != null)
				return this.SourceModuleR.GetValue(x, 0, z);
			else if (y == 1 && this.SourceModuleG != null)
				return this.SourceModuleG.GetValue(x, 0, z);
			else if (y == 2 && this.SourceModuleB != null)
				return this.SourceModuleB.GetValue(x, 0, z);
			else if (y == 3 && this.SourceModuleA != null)
				return this.SourceModuleA.GetValue(x, 0, z);
			// Any other y value, or a channel module that is unset, gives 0.
			return 0;
		}
	}
}
