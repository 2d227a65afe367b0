/*
 * Builds terrain heights from a set of named LibNoise modules, held in ModuleDataDict, whose
 * combined result comes from OutputModule. SetSeed normalises the seed, gives each seeded module
 * its own derived seed, works out a world-size ratio and rescales WaterLevel by it. ratio is only
 * assigned there, so SetSeed has to run before either GetValue overload. Stamp modules need their
 * caches built through InitializeStampCache, a coroutine that spreads the work over frames, or its
 * blocking twin; ResetStamps and ClearCaches forward to the same modules. GetValue scales sample
 * coordinates and heights by the ratio so that smaller and larger worlds map onto the same noise
 * range.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using WorldGenerationEngine;
using Debug = UnityEngine.Debug;

using LibNoise;
using LibNoiseModuleTypes = BaseLibNoiseModuleNode.LibNoiseModuleTypes;

namespace WorldGenerationEngine.Input
{
    public class TGMCustom : TGMAbstract
    {
        public enum GenerationTypes
        {
            Terrain,
            Biome
        }

        /// <summary>
        /// Per-module entry: type picks the cast and seeding rule in setModuleSeeds, seedAdditive
        /// offsets the shared seed so modules of the same kind differ, and noSeed leaves a module's
        /// seed untouched.
        /// </summary>
        public struct IModuleData
        {
            public IModule module;
            public LibNoiseModuleTypes type;
            public int seedAdditive;
            public bool noSeed;
        }

        /// <summary>
        /// Keyed by module name; setModuleSeeds and the stamp methods walk all entries in
        /// dictionary order.
        /// </summary>
        public Dictionary<string, IModuleData> ModuleDataDict = new Dictionary<string, IModuleData>();

        public IModule OutputModule;

        private int seed;
        /// <summary>
        /// Coordinate and height scale derived from WorldSize; 0 until setModuleSeeds first runs.
        /// </summary>
        private float ratio;
        /// <summary>
        /// WaterLevel as read before any scaling, captured on the first seeding so later scaling
        /// never compounds.
        /// </summary>
        private int unscaledWaterLevel;

        public int BaseHeight = 32;
        public int WaterLevel = 32;
        public int WorldSize = 8192;

        private WaitForEndOfFrame waitEOF = new WaitForEndOfFrame();

        private readonly float terrainDetailSpacing = 1f;

        /// <summary>
        /// Stays true until the coroutine InitializeStampCache has finished; the blocking
        /// initializer leaves it unchanged.
        /// </summary>
        public bool CACHINGDATA = true;

        public TGMCustom() : base()
        {
        }

        public override void SetSeed(int _seed)
        {
            // Negative seeds are folded to their absolute value, so seeds -5 and 5 produce the
            // same world.
            if (_seed < 0)
            {
                _seed = Mathf.Abs(_seed);
            }

            if (seed != _seed || OutputModule == null)
            {
                this.seed = _seed;
            }
            
            setModuleSeeds();
            
            IsSeedSet = true;
        }

        private void setModuleSeeds()
        {
            foreach (KeyValuePair<string, IModuleData> kvp in ModuleDataDict)
            {
                // Modules flagged noSeed keep whatever seed they already had.
                if (kvp.Value.noSeed) continue;
                switch(kvp.Value.type)
                {
                    case LibNoiseModuleTypes.FastNoise:
                        (kvp.Value.module as FastNoise).Seed = seed + kvp.Value.seedAdditive;
                        break;
                    case LibNoiseModuleTypes.FastBillow:
                        ((FastBillow)kvp.Value.module).Seed = seed + kvp.Value.seedAdditive;
                        break;
                    case LibNoiseModuleTypes.FastRidgedMultifractal:
                        (kvp.Value.module as FastRidgedMultifractal).Seed = seed + kvp.Value.seedAdditive;
                        break;
                    case LibNoiseModuleTypes.FastTurbulence:
                        (kvp.Value.module as FastTurbulence).Seed = seed + kvp.Value.seedAdditive;
                        break;
                    case LibNoiseModuleTypes.FastNoiseBasis:
                        (kvp.Value.module as FastNoiseBasis).Seed = seed + kvp.Value.seedAdditive;
                        break;
                    case LibNoiseModuleTypes.Billow:
                        (kvp.Value.module as Billow).Seed = seed + kvp.Value.seedAdditive;
                        break;
                    case LibNoiseModuleTypes.RidgedMultifractal:
                        (kvp.Value.module as RidgedMultifractal).Seed = seed + kvp.Value.seedAdditive;
                        break;
                    case LibNoiseModuleTypes.Voronoi:
                        (kvp.Value.module as Voronoi).Seed = seed + kvp.Value.seedAdditive;
                        break;
                    case LibNoiseModuleTypes.Perlin:
                        (kvp.Value.module as Perlin).Seed = seed + kvp.Value.seedAdditive;
                        break;
                    case LibNoiseModuleTypes.Turbulence:
                        (kvp.Value.module as Turbulence).Seed = seed + kvp.Value.seedAdditive;
                        break;
                    case LibNoiseModuleTypes.GraphAsset:
                        (kvp.Value.module as NoiseFromGraph).SetSeed(seed);
                        break;
                    case LibNoiseModuleTypes.TerrainStamper:
                        (kvp.Value.module as NoiseFromStamp).SetSeed(seed);
                        break;
                    case LibNoiseModuleTypes.BiomeStamper:
                        (kvp.Value.module as BiomeStamp).SetSeed(seed);
                        break;
                }
            }

            // ratio is 1 for worlds from 4096 to 8192 and otherwise scales toward that band.
            ratio = 1;

            if (WorldSize < 4096)
            {
                // Example: WorldSize 2048 gives ratio 2, so sample coordinates are doubled and
                // heights halved.
                ratio = 4096f / WorldSize;
            }
            else if (WorldSize > 8192)
            {
                // Example: WorldSize 16384 gives ratio 0.5, so coordinates are halved and heights
                // doubled.
                ratio = 8192f / WorldSize;
            }

            // The water level read from the rules is kept, so a later seed or size scales it anew.
            if (!IsSeedSet)
                unscaledWaterLevel = WaterLevel;
            // Water scales with the same ratio as heights: an unscaled 32 becomes 16 at ratio 2
            // and 64 at ratio 0.5.
            WaterLevel = (int)(unscaledWaterLevel / ratio);
        }
        
        /// <summary>
        /// Initialises every terrain and biome stamp in one blocking pass and logs each load time
        /// in seconds.
        /// </summary>
        public void InitializeStampCacheNoCoroutine()
        { 
            MicroStopwatch totalInitTimer = new MicroStopwatch(true);
            foreach (KeyValuePair<string, IModuleData> kvp in ModuleDataDict)
            {
                if (kvp.Value.type == LibNoiseModuleTypes.TerrainStamper)
                {
                    MicroStopwatch stopwatch = new MicroStopwatch(true);
                    NoiseFromStamp ns = (kvp.Value.module as NoiseFromStamp);
                    ns.InitNoCoroutine(true);
                    Debug.Log($"Loading Stamp took {stopwatch.ElapsedMilliseconds / 1000f} seconds");
                }
                else if (kvp.Value.type == LibNoiseModuleTypes.BiomeStamper)
                {
                    MicroStopwatch stopwatch = new MicroStopwatch(true);
                    BiomeStamp bs = (kvp.Value.module as BiomeStamp);
                    bs.InitNoCoroutine(true);
                    Debug.Log($"Loading Biome Stamp took {stopwatch.ElapsedMilliseconds / 1000f} seconds");
                }
            }
            Debug.Log($"Loading All Stamps took {totalInitTimer.ElapsedMilliseconds / 1000f} seconds");
        }

        /// <summary>
        /// Coroutine form of the stamp initialisation that waits for the end of a frame before each
        /// stamp and once more at the end, so the loading is spread across frames.
        /// </summary>
        public IEnumerator InitializeStampCache()
        {
            MicroStopwatch totalInitTimer = new MicroStopwatch(true);
            foreach (KeyValuePair<string, IModuleData> kvp in ModuleDataDict)
            {
                if (kvp.Value.type == LibNoiseModuleTypes.TerrainStamper)
                {
                    yield return new WaitForEndOfFrame();
                    MicroStopwatch stopwatch = new MicroStopwatch(true);
                    NoiseFromStamp ns = (kvp.Value.module as NoiseFromStamp);
                    ns.InitNoCoroutine(true);
                    Debug.Log($"Loading Stamp took {stopwatch.ElapsedMilliseconds / 1000f} seconds");
                }
                else if (kvp.Value.type == LibNoiseModuleTypes.BiomeStamper)
                {
                    yield return new WaitForEndOfFrame();
                    MicroStopwatch stopwatch = new MicroStopwatch(true);
                    BiomeStamp bs = (kvp.Value.module as BiomeStamp);
                    bs.InitNoCoroutine(true);
                    Debug.Log($"Loading Biome Stamp took {stopwatch.ElapsedMilliseconds / 1000f} seconds");
                }
            }
            yield return new WaitForEndOfFrame();
            Debug.Log($"Loading All Stamps took {totalInitTimer.ElapsedMilliseconds / 1000f} seconds");
            // Cleared only after every stamp has loaded, so callers can poll it to know when
            // caching is done.
            CACHINGDATA = false;
        }

        /// <summary>
        /// Forwards Reset to each terrain and biome stamp module; other module types are left
        /// alone.
        /// </summary>
        public void ResetStamps()
        {
            foreach (KeyValuePair<string, IModuleData> kvp in ModuleDataDict)
            {
                if (kvp.Value.type == LibNoiseModuleTypes.TerrainStamper)
                {
                    NoiseFromStamp ns = (kvp.Value.module as NoiseFromStamp);
                    ns.Reset();
                }
                else if (kvp.Value.type == LibNoiseModuleTypes.BiomeStamper)
                {
                    BiomeStamp bs = (kvp.Value.module as BiomeStamp);
                    bs.Reset();
                }
            }
        }

        /// <summary>
        /// Forwards ClearCache to each terrain and biome stamp module; other module types are left
        /// alone.
        /// </summary>
        public void ClearCaches()
        {
            foreach (KeyValuePair<string, IModuleData> kvp in ModuleDataDict)
            {
                if (kvp.Value.type == LibNoiseModuleTypes.TerrainStamper)
                {
                    NoiseFromStamp ns = (kvp.Value.module as NoiseFromStamp);
                    ns.ClearCache();
                }
                else if (kvp.Value.type == LibNoiseModuleTypes.BiomeStamper)
                {
                    BiomeStamp bs = (kvp.Value.module as BiomeStamp);
                    bs.ClearCache();
                }
            }
        }
        public override float GetValue(float _x, float _z, float _biomeIntens)
        {
            // Raw noise scaled only by _biomeIntens; unlike the overload below it adds no base
            // height and applies no height scale or floor.
            float val = (float)OutputModule.GetValue(_x * ratio, 0, _z * ratio);

            return val * _biomeIntens;
        }

        public virtual float GetValue(float _x, float _z)
        {
            float val = (float)OutputModule.GetValue(_x * ratio, 0, _z * ratio);
            // Noise is mapped to blocks as BaseHeight plus val times 255 divided by ratio, never
            // below 4. Example: val 0.5, ratio 1 and BaseHeight 32 give 159.5; at ratio 2 the same
            // val gives 95.75.
            return Mathf.Max(4, BaseHeight + val * 255 / ratio);
        }
    }
}
