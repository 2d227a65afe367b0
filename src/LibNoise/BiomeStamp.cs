/*
 * Turns a seeded biome map into the stamp that the base class's pipeline samples, in place of a
 * named stamp. The base SetSeed must run first, because it sets the seed and decides which init
 * branch runs. Without compute shaders, InitNoCoroutine copies a 1024×1024 map into
 * cachedHeightMap and may blur it once. GetValue then samples that map directly, without the
 * per-cell offsets, rotation and blending the base class applies. With compute shaders, the map is
 * flattened into stampDataGPU, and the base's PreprocessNoCoroutine bakes cachedHeightOutput,
 * which GetValue indexes directly.
 */
using UnityEngine;
using WorldGenerationEngine;
using WorldGenerationEngine.Utils;

namespace LibNoise
{
    //Block Stamp Module
    public class BiomeStamp : NoiseFromStamp
    {
        /// <summary>
        /// Hides the base's private heightMap, so this class always reads cachedHeightMap, blurred
        /// or not, and never hmCache.Data; it stays null until the CPU branch of InitNoCoroutine
        /// has run.
        /// </summary>
        float[,] heightMap
        {
            get
            {
                return cachedHeightMap;
            }
        }


        public override void InitNoCoroutine(bool _force = false)
        {
            if (isDirty || _force)
            {
                Initializing = true;
                isDirty = false;
                // supportsComputeShaders is false until SetSeed sets it, so calling this before
                // SetSeed always takes this CPU branch.
                if (!supportsComputeShaders)
                {
                    cachedHeightMap = new float[1024, 1024];
                    lastBlurRadius = 0;

                    float[,] biomeMap = BiomeMapGenerator.Generate(seed, 1024, 1024);

                    for (int x = 0; x < cachedHeightMap.GetLength(0); x++)
                    {
                        for (int y = 0; y < cachedHeightMap.GetLength(1); y++)
                        {
                            cachedHeightMap[x, y] = biomeMap[x, y];
                        }
                    }
                    // The blur runs once on each fresh map, which holds it unblurred (lastBlurRadius
                    // 0).
                    if (BlurRadius > 0 && lastBlurRadius != BlurRadius)
                    {
                        lastBlurRadius = BlurRadius;
                        for (int x = 0; x < cachedHeightMap.GetLength(0); x++)
                        {
                            for (int z = 0; z < cachedHeightMap.GetLength(1); z++)
                            {
                                // Each cell is averaged with up to eight taps at ±BlurRadius and
                                // ±BlurRadius/2 along x and z, and taps past an edge are skipped.
                                // With BlurRadius 4, an interior cell sums 9 values, while cell
                                // (0,0) gets only x+4, x+2, z+4 and z+2 and divides by 5. The
                                // writes are in place, so taps at lower x or z read values that
                                // are already blurred.
                                int cnt = 1;
                                if (x + BlurRadius < cachedHeightMap.GetLength(0))
                                {
                                    cachedHeightMap[x, z] += cachedHeightMap[x + BlurRadius, z];
                                    cnt++;
                                }
                                if (x - BlurRadius >= 0)
                                {
                                    cachedHeightMap[x, z] += cachedHeightMap[x - BlurRadius, z];
                                    cnt++;
                                }
                                if (z + BlurRadius < cachedHeightMap.GetLength(1))
                                {
                                    cachedHeightMap[x, z] += cachedHeightMap[x, z + BlurRadius];
                                    cnt++;
                                }
                                if (z - BlurRadius >= 0)
                                {
                                    cachedHeightMap[x, z] += cachedHeightMap[x, z - BlurRadius];
                                    cnt++;
                                }
                                if (x - BlurRadius / 2 >= 0)
                                {
                                    cachedHeightMap[x, z] += cachedHeightMap[x - BlurRadius / 2, z];
                                    cnt++;
                                }
                                if (x + BlurRadius / 2 < cachedHeightMap.GetLength(0))
                                {
                                    cachedHeightMap[x, z] += cachedHeightMap[x + BlurRadius / 2, z];
                                    cnt++;
                                }
                                if (z - BlurRadius / 2 >= 0)
                                {
                                    cachedHeightMap[x, z] += cachedHeightMap[x, z - BlurRadius / 2];
                                    cnt++;
                                }
                                if (z + BlurRadius / 2 < cachedHeightMap.GetLength(1))
                                {
                                    cachedHeightMap[x, z] += cachedHeightMap[x, z + BlurRadius / 2];
                                    cnt++;
                                }
                                cachedHeightMap[x, z] /= cnt;
                            }
                        }
                    }


                    Initializing = false;
                }
                else
                {

                    float[,] biomeMap = BiomeMapGenerator.Generate(seed, 1024, 1024);

                    // Flattened with x varying fastest, so cell (x, y) lands at x + y*1024, the
                    // same layout the base class builds for named stamps.
                    stampDataGPU = new float[biomeMap.GetLength(0) * biomeMap.GetLength(1)];
                    int index = 0;
                    for (int y = 0; y < biomeMap.GetLength(1); y++)
                    {
                        for (int x = 0; x < biomeMap.GetLength(0); x++)
                        {

                            stampDataGPU[index] = biomeMap[x, y];
                            index++;

                        }
                    }

                    // PreprocessNoCoroutine creates compute buffers and loads the shader, which
                    // Unity allows only on the main thread, so a worker thread queues it instead.
                    if (ThreadManager.IsMainThread())
                    {
                        PreprocessNoCoroutine();
                    }
                    else
                    {
                        ThreadManager.AddSingleTaskMainThread("silent_computeShaderHM", (ThreadManager.TaskInfo tInfo) =>
                        {
                            //This is called on Main Thread
                            PreprocessNoCoroutine();
                        }, null);
                    }


                    // The flag is cleared here even when preprocessing is only queued, so a false
                    // Initializing does not mean cachedHeightOutput has been baked yet.
                    Initializing = false;

                }


            }
        }


        /// <summary>
        /// The seed, the stamp name choice and the GPU decision all come from the base; the biome
        /// generator reads the resulting seed.
        /// </summary>
        public override void SetSeed(int _seed)
        {
            base.SetSeed(_seed);
        }

        /// <summary>
        /// Reads the baked output row by row. For example, (3, 2) is index 3 + 2*8192 = 16387.
        /// Callers must keep both coordinates in 0..WorldSize-1.
        /// </summary>
        private float GetValue(int _x, int _y)
        {
            return cachedHeightOutput[_x + _y * WorldSize];
        }

        protected override float GetValue(float _x, float _y)
        {
            // The range checks run on the floats before truncation, so -0.5 is rejected even
            // though (int)-0.5 would be 0.
            if (supportsComputeShaders && cachedHeightOutput != null && _x >= 0 && _y >= 0 && (int)_y < WorldSize && (int)_x < WorldSize)
            {
                return GetValue((int)_x, (int)_y);
            }

            float finalOutput = float.NaN;
            Vector2 queryPosition;
            // Dividing by MinScale stretches the map: with MinScale 2, a query at 4000 reads
            // position 2000.
            queryPosition.x = _x/MinScale;
            queryPosition.y = _y / MinScale;
            // A 1024 map against the 8192 world is rescaled. For example, x = 2048 gives
            // 2048/8192*1023 = 255.75, which rounds to 256 below.
            if (WorldSize != heightMap.GetLength(0) || WorldSize != heightMap.GetLength(1))
            {
                queryPosition /= WorldSize;
                queryPosition.x *= heightMap.GetLength(0)-1;
                queryPosition.y *= heightMap.GetLength(1)-1;
            }
            if (queryPosition.x >= 0 && queryPosition.y >= 0 && queryPosition.x < heightMap.GetLength(0) && queryPosition.y < heightMap.GetLength(1))
            {

                queryPosition.x = Mathf.Clamp(Mathf.RoundToInt(queryPosition.x), 0, heightMap.GetLength(0) - 1);
                queryPosition.y = Mathf.Clamp(Mathf.RoundToInt(queryPosition.y), 0, heightMap.GetLength(1) - 1);
                finalOutput = heightMap[(int)queryPosition.x, (int)queryPosition.y];
            }

            // Outside the map this returns NaN, not the 0 that the base class returns.
            return finalOutput;
        }

    }
}
