/*
 * Maps a source module's sampled value to a biome ID, returned as a double, or 0 if no range
 * matches. BiomeRanges is used whenever it is non-null. BiomeRanges2 is read only when BiomeRanges
 * is null.
 */
namespace WorldGenerationEngine.Input
{
	using LibNoise;
	using System.Collections.Generic;
	using UnityEngine;

	public class BiomeOutputMapper : IModule
	{
		public IModule SourceModule;
		public List<BiomeMapperNode.BiomeRange> BiomeRanges;

		public struct BiomeRange
		{
			public BiomeIDs ID;
			public Vector2 Range;

			public enum BiomeIDs : byte
			{
				Invalid			= 0,
				Snow			= 1,
				PineForest		= 3,
				Desert			= 5,
				Wasteland		= 8,
				BurntForest		= 9,
			}
		}

		public List<BiomeOutputMapper.BiomeRange> BiomeRanges2;
		
		public BiomeOutputMapper(IModule _sourceModule)
		{
			SourceModule = _sourceModule;
		}

		public double GetValue(double x, double y, double z)
		{
			var amplitude = this.SourceModule.GetValue(x, y, z);

			if(BiomeRanges != null)
			{
				for(int i = 0; i < BiomeRanges.Count; i++)
				{
					// Ranges are half-open and checked in order, so with Snow [0,0.3) and Desert
					// [0.3,0.6), 0.3 gives 5.
					if(amplitude >= BiomeRanges[i].Range.x && amplitude < BiomeRanges[i].Range.y)
						return (byte)BiomeRanges[i].ID;
				}
			}
			else if(BiomeRanges2 != null)
			{
				for(int i = 0; i < BiomeRanges2.Count; i++)
				{
					if(amplitude >= BiomeRanges2[i].Range.x && amplitude < BiomeRanges2[i].Range.y)
						return (byte)BiomeRanges2[i].ID;
				}
			}
			return 0;
		}
	}
}
