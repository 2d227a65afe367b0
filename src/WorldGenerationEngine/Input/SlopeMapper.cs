/*
 * Estimates steepness by comparing each height sample with its neighbours one unit along z and x,
 * then averaging the two per-axis slopes. SourceModule must be set before GetValue is called.
 */
namespace WorldGenerationEngine.Input
{
	using LibNoise;
	using UnityEngine;

	public class SlopeMapper : IModule
	{
		public IModule SourceModule;

		public double GetValue(double x, double y, double z)
		{
			var amplitude = (float)this.SourceModule.GetValue(x, y, z);

			float slope = 0f;
			float heightDelta0 = (float)this.SourceModule.GetValue(x, y, z + 1) - amplitude;
			float heightDelta1 = (float)this.SourceModule.GetValue(x + 1, y, z) - amplitude;
			int heightDeltaCount = 0;
			// Deltas at or under 1/255 count as flat and are skipped. For example, a delta of 0.01
			// gives 0.51.
			if(Mathf.Abs(heightDelta0) > (1f / 255f))
			{
				heightDeltaCount++;
				slope += Mathf.Clamp01(Mathf.Abs(heightDelta0) * 255f / 5f);
			}
			if(Mathf.Abs(heightDelta1) > (1f / 255f))
			{
				heightDeltaCount++;
				slope += Mathf.Clamp01(Mathf.Abs(heightDelta1) * 255f / 5f);
			}
			if(heightDeltaCount > 0)
				slope /= heightDeltaCount;
			return slope;
		}
	}
}
