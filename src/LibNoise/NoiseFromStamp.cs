/*
 * Produces terrain heights by tiling copies of a named stamp grid across cells, where each cell
 * draws its own seeded scale, offset, rotation, output multiplier and flips, and overlapping cells
 * are combined by a blend mode. Property setters and SetSeed set isDirty; SetSeed also picks the
 * stamp name and decides between the GPU and CPU paths, so it must precede InitNoCoroutine. On the
 * CPU path, init copies the stamp and may blur it, and GetValue computes each point from the
 * surrounding cells. On the GPU path, init flattens the stamp and PreprocessNoCoroutine bakes an
 * 8192×8192 cachedHeightOutput that GetValue indexes directly. The static CACHING_STAMP_DATA flag
 * allows only one instance to bake at a time.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using WorldGenerationEngine.Utils;

namespace LibNoise
{
    //Block Stamp Module
    public class NoiseFromStamp : IModule
    {

        /// <summary>
        /// Yes flips every cell and No flips none. Random flips a cell when its seeded draw is
        /// above 0.5, so about half the cells are flipped.
        /// </summary>
        public enum FlipOption
        {
            Yes,
            No,
            Random
        }

        /// <summary>
        /// Decides how a cell's sample combines with earlier overlapping samples in GetValue.
        /// Average is pairwise, so three overlaps give ((a+b)/2 + c)/2, and the last cell weighs
        /// half.
        /// </summary>
        public enum StampIntersectBlendMode
        {
            Max,
            Min,
            Add,
            Subtract,
            Multiply,
            Average
        }

        /// <summary>
        /// None samples the truncated index, Closest rounds to the nearest texel, and Lerp blends
        /// four neighbours. The int value is sent to the shader as UpscaleType, so the declaration
        /// order sets the numbers the shader receives.
        /// </summary>
        public enum UpscaleStyle
        {
            None,
            Lerp,
            Closest
        }

        //Base scale of all stamps
        protected const float BaseScale = 1024f;
        
        //length of terrain map side in meters
        public const int WorldSize = 8192;

        /// <summary>
        /// Chosen by SetSeed from stampNames, and looked up in StampManager.AllStamps in lower
        /// case.
        /// </summary>
        protected string stampName = "";
        protected string[] stampNames = new string[] { };

        //Rotation amounts of each stamp
        protected float minRotation;
        protected float maxRotation;

        //allow only certain rotations from minRotation to maxRotation in intervals of X
        //set to 0 to allow all values from min to max
        protected float rotationStepAmount;

        //variation = same seed but different result
        protected int seedAdditive;

        //Override Variables
        protected float frequency = 1;

        protected float minScale = 1;
        protected float maxScale = 1;

        protected float minOutputMultiplier = 1;
        protected float maxOutputMultiplier = 1;

        protected Vector2 minOffset = Vector2.zero;
        protected Vector2 maxOffset = Vector2.zero;

        protected FlipOption xFlip = FlipOption.No;
        protected FlipOption yFlip = FlipOption.No;

        protected StampIntersectBlendMode blendMode;

        protected int blurRadius;

        protected UpscaleStyle upscale = UpscaleStyle.Lerp;

        protected int seed;

        protected string lastStampName = "";

        protected StampManager.StampData hmCache;

        /// <summary>
        /// Returns the blurred copy only when one exists and BlurRadius is non-zero; otherwise it
        /// returns the raw stamp data. With neither, it returns a 0×0 array, so every bounds check
        /// in GetValue fails and no sample is taken.
        /// </summary>
        private float[,] heightMap
        {
            get
            {
                if (cachedHeightMap != null && BlurRadius != 0)
                {
                    return cachedHeightMap;
                }
                else if (hmCache != null && hmCache.Data != null) return hmCache.Data;
                return new float[0, 0];
            }
        }

        /// <summary>
        /// The radius last applied to cachedHeightMap; 0 means the copy is still unblurred.
        /// </summary>
        protected int lastBlurRadius;

        protected float[,] cachedHeightMap;
        
        /// <summary>
        /// Holds WorldSize² = 67,108,864 floats (256 MiB), one per world unit, stored row by row at
        /// x + y*WorldSize.
        /// </summary>
        protected float[] cachedHeightOutput;

        /// <summary>
        /// Set by setters and SetSeed when a value changes, and cleared at the start of
        /// InitNoCoroutine, which does nothing while it is false unless forced.
        /// </summary>
        protected bool isDirty=false;
        public bool Initializing;

        /// <summary>
        /// Holds the stamp flattened with x fastest (index x + y*width) for upload to the
        /// stampBuffer.
        /// </summary>
        protected float[] stampDataGPU;

        /// <summary>
        /// Seven floats per cell, which match the sizeof(float)*7 stride of the compute buffer, so
        /// any added field must change that stride as well. The flips are stored as 0 or 1 so that
        /// the struct stays all floats.
        /// </summary>
        public struct StampGridPosData
        {
            public float Scale;
            public float OffsetX;
            public float OffsetY;
            public float Rotation;
            public float OutputMultiplier;
            public float FlipX;
            public float FlipY;
        }

        protected WorldGenerationEngine.Utils.RandomNumberGenerator rngTemp = new WorldGenerationEngine.Utils.RandomNumberGenerator();
        
        public string[] StampNames
        {
            get
            {
                return stampNames;
            }
            set
            {
                // Compares array references, not contents: a new array with the same names still
                // marks the module dirty, while editing the current array in place does not.
                if (stampNames != value)
                {
                    isDirty = true;
                }
                stampNames = value;
            }
        }

        public float Frequency
        {
            get
            {
                return frequency;
            }
            set
            {
                if (frequency != value)
                {
                    isDirty = true;
                }
                frequency = value;
            }
        }

        public float MinRotation
        {
            get
            {
                return minRotation;
            }
            set
            {
                if(minRotation!=value)
                {
                    isDirty = true;
                }
                minRotation = value;
            }
        }

        public float MaxRotation
        {
            get
            {
                return maxRotation;
            }
            set
            {
                if (maxRotation != value)
                {
                    isDirty = true;
                }
                maxRotation = value;
            }
        }

        public float RotationStepAmount
        {
            get
            {
                return rotationStepAmount;
            }
            set
            {
                if (rotationStepAmount != value)
                {
                    isDirty = true;
                }
                rotationStepAmount = value;
            }
        }

        public float MinScale
        {
            get
            {
                return minScale;
            }
            set
            {
                if (minScale != value)
                {
                    isDirty = true;
                }
                minScale = value;
            }
        }

        public float MaxScale
        {
            get
            {
                return maxScale;
            }
            set
            {
                if (maxScale != value)
                {
                    isDirty = true;
                }
                maxScale = value;
            }
        }

        public float MinOutputMultiplier
        {
            get
            {
                return minOutputMultiplier;
            }
            set
            {
                if (minOutputMultiplier != value)
                {
                    isDirty = true;
                }
                minOutputMultiplier = value;
            }
        }

        public float MaxOutputMultiplier
        {
            get
            {
                return maxOutputMultiplier;
            }
            set
            {
                if (maxOutputMultiplier != value)
                {
                    isDirty = true;
                }
                maxOutputMultiplier = value;
            }
        }

        public Vector2 MinOffset
        {
            get
            {
                return minOffset;
            }
            set
            {
                // Unity's Vector2 inequality is approximate, so very small offset changes do not
                // mark the module dirty.
                if (minOffset != value)
                {
                    isDirty = true;
                }
                minOffset = value;
            }
        }

        public Vector2 MaxOffset
        {
            get
            {
                return maxOffset;
            }
            set
            {
                if (maxOffset != value)
                {
                    isDirty = true;
                }
                maxOffset = value;
            }
        }

        public int SeedAdditive
        {
            get
            {
                return seedAdditive;
            }
            set
            {
                if (seedAdditive != value)
                {
                    isDirty = true;
                }
                seedAdditive = value;
            }
        }

        public StampIntersectBlendMode BlendMode
        {
            get
            {
                return blendMode;
            }
            set
            {
                if (blendMode != value)
                {
                    isDirty = true;
                }
                blendMode = value;
            }
        }

        public FlipOption XFlip
        {
            get
            {
                return xFlip;
            }
            set
            {
                if (xFlip != value)
                {
                    isDirty = true;
                }
                xFlip = value;
            }
        }

        public FlipOption YFlip
        {
            get
            {
                return yFlip;
            }
            set
            {
                if (yFlip != value)
                {
                    isDirty = true;
                }
                yFlip = value;
            }
        }

        public int BlurRadius
        {
            get
            {
                return blurRadius;
            }
            set
            {
                if (blurRadius != value)
                {
                    isDirty = true;
                }
                blurRadius = value;
            }
        }

        public UpscaleStyle Upscale
        {
            get
            {
                return upscale;
            }
            set
            {
                if (upscale != value)
                {
                    isDirty = true;
                }
                upscale = value;
            }
        }

        
        //Computes the whole stamp output on the GPU in one go.
        protected void PreprocessNoCoroutine()
        {
            MicroStopwatch ms = new MicroStopwatch();
            if (supportsComputeShaders)
            {
                while (CACHING_STAMP_DATA) { };
                CACHING_STAMP_DATA = true;
                ComputeShader shader = (ComputeShader)Resources.Load("Learning");

                // A fresh 256 MiB array on every bake; the earlier output is replaced.
                cachedHeightOutput = new float[WorldSize * WorldSize];

                // Stamps are generated for grid cells -popRange through popRange+1 on each axis,
                // so the side is 2*popRange + 2 cells. With Frequency 2, popRange is 1 and the
                // side is 4, giving 16 entries. The array size must match this loop count exactly.
                int popRange = (int)Frequency - 1;

                // A Frequency of 2.7 truncates to 2, so popRange is 1, as it would be for a
                // Frequency of 2.
                var gridPosData = new StampGridPosData[(popRange * 2 + 2) * (popRange * 2 + 2)];

                int index = 0;
                for (int y = -popRange; y <= popRange + 1; y++)
                {
                    for (int x = -popRange; x <= popRange + 1; x++)
                    {

                        // Each of the seven properties reseeds the generator with hash + seed + k,
                        // so a cell's values depend only on its coordinates and the seed. The CPU
                        // path in GetValue uses the same expression, and the two must stay in step
                        // for both paths to place the same stamps.
                        var rngTemp = new WorldGenerationEngine.Utils.RandomNumberGenerator();
                        int hash = new Vector2i(x, y).GetHashCode();
                        // Offsets are scaled by 4096, so a draw of 0.5 shifts a cell by 2048
                        // units. A stepped rotation rounds up: a draw of 100 with step 90 gives
                        // ceil(1.11)*90 = 180.
                        gridPosData[index] = new StampGridPosData { Scale = (rngTemp.SetState(hash + seed).Range(MinScale, MaxScale)), OffsetX = (rngTemp.SetState(hash + seed+1).Range(MinOffset.x, MaxOffset.x) * 4096), OffsetY = (rngTemp.SetState(hash + seed+2).Range(MinOffset.y, MaxOffset.y) * 4096), Rotation = (RotationStepAmount > 0 ? Mathf.CeilToInt(rngTemp.SetState(hash + seed+3).Range(MinRotation, MaxRotation) / RotationStepAmount) * RotationStepAmount: (rngTemp.SetState(hash + seed+3).Range(MinRotation, MaxRotation))), OutputMultiplier = (rngTemp.SetState(hash + seed+4).Range(MinOutputMultiplier, MaxOutputMultiplier)), FlipX = XFlip == FlipOption.Yes || (XFlip == FlipOption.Random && rngTemp.SetState(hash + seed + 5).Range(0f, 1f) > 0.5f) ? 1 : 0, FlipY = YFlip == FlipOption.Yes || (YFlip == FlipOption.Random && rngTemp.SetState(hash + seed + 6).Range(0f, 1f) > 0.5f) ? 1 : 0 };

                        index++;

                    }
                }

                // The stride of 28 bytes equals the seven floats of StampGridPosData.
                ComputeBuffer buffer = new ComputeBuffer(gridPosData.Length, sizeof(float) * 7);
                ComputeBuffer output = new ComputeBuffer(cachedHeightOutput.Length, sizeof(float));
                ComputeBuffer stamp = new ComputeBuffer(stampDataGPU.Length, sizeof(float));
                int kernelHandle = shader.FindKernel("CSMain");

                shader.SetBuffer(kernelHandle, "dataBuffer", output);
                stamp.SetData(stampDataGPU);
                shader.SetBuffer(kernelHandle, "stampBuffer", stamp);
                buffer.SetData(gridPosData);

                shader.SetBuffer(kernelHandle, "stampGridPosDataBuffer", buffer);
                shader.SetInt("WorldSize", WorldSize);
                // This assumes a square stamp: 1,048,576 entries give a side of 1024.
                shader.SetFloat("StampSize", (int)Mathf.Sqrt(stampDataGPU.Length));
                shader.SetFloat("BlurRadius", BlurRadius);
                shader.SetFloat("Frequency", Frequency);
                shader.SetInt("UpscaleType", (int)Upscale);

                //getting threads in group
                uint threadGroupSizeX;
                uint threadGroupSizeY;
                uint threadGroupSizeZ;
                shader.GetKernelThreadGroupSizes(kernelHandle, out threadGroupSizeX, out threadGroupSizeY, out threadGroupSizeZ);
                
                //start computation
                shader.Dispatch(kernelHandle, (cachedHeightOutput.Length) / (int)threadGroupSizeX / WorldSize, (cachedHeightOutput.Length) / (int)threadGroupSizeY / WorldSize, 1);
                


                // Unity's GetData blocks until the kernel has finished and then copies the result
                // into cachedHeightOutput.
                output.GetData(cachedHeightOutput);

                buffer.Dispose();
                stamp.Dispose();
                output.Dispose();

                //if blur, then blur
                if (BlurRadius > 0)
                {
                    // BlurRadius acts only as an on/off switch for these four CSBlur passes, which
                    // use fixed step amounts; its value also goes to the main kernel.
                    GPUBlurPass(shader, 8);
                    GPUBlurPass(shader, 7);
                    GPUBlurPass(shader, 8);
                    GPUBlurPass(shader, 9);
                }

                Resources.UnloadAsset(shader);
               
                shader = null;
                output = null;
                buffer = null;
                stamp = null;
                // The CPU copy is dropped once GPU output exists, so heightMap falls back to
                // hmCache.Data.
                cachedHeightMap = null;
                GC.Collect();
                CACHING_STAMP_DATA = false;
            }

            Initializing = false;
            ms.Reset();
            
        }


        //uses GPU for bluring
        protected void GPUBlurPass(ComputeShader shader, int stepAmount)
        {
            if (shader == null)
            {
                throw new Exception("Compute Shader Not Found!");
            }
            // Each pass uploads the whole 256 MiB output, runs CSBlur on it in a single buffer,
            // and reads it back into cachedHeightOutput.
            ComputeBuffer bloom = new ComputeBuffer(cachedHeightOutput.Length, sizeof(float));
            int bloomKernelHandle = shader.FindKernel("CSBlur");

            uint threadGroupSizeX;
            uint threadGroupSizeY;
            uint threadGroupSizeZ;
            
            shader.GetKernelThreadGroupSizes(bloomKernelHandle, out threadGroupSizeX, out threadGroupSizeY, out threadGroupSizeZ);

            shader.SetInt("StepAmount", stepAmount);
            bloom.SetData(cachedHeightOutput);
            shader.SetBuffer(bloomKernelHandle, "dataBuffer", bloom);
            shader.Dispatch(bloomKernelHandle, (cachedHeightOutput.Length) / (int)threadGroupSizeX / WorldSize, (cachedHeightOutput.Length) / (int)threadGroupSizeY / WorldSize, 1);
            bloom.GetData(cachedHeightOutput);
            bloom.Dispose();
        }
        
        
        // GetValue calls this from the preview's worker threads too; one init at a time keeps a
        // worker from taking over a dirty init and leaving a half-copied stamp to the next render.
        [MethodImpl(MethodImplOptions.Synchronized)]
        public virtual void InitNoCoroutine(bool _force = false)
        {
            if (isDirty||_force)
            {
                Initializing = true;
                isDirty = false;
                // Rebuilding the cell cache drops cells computed with the old settings. A
                // Frequency of 2.5 gives 3×3 slots.
                stampGridData = new StampGridPosData[Mathf.CeilToInt(Frequency), Mathf.CeilToInt(Frequency)];
                if (!supportsComputeShaders && lastStampName!=stampName && StampManager.AllStamps!=null && StampManager.AllStamps.ContainsKey(stampName.ToLower()))
                {
                    hmCache = StampManager.AllStamps[stampName.ToLower()];
                    if (hmCache != null)
                    {
                        lastBlurRadius = 0;
                        // The blur below runs on this copy, leaving hmCache.Data, the array held
                        // in StampManager.AllStamps, unchanged.
                        cachedHeightMap = new float[hmCache.Data.GetLength(0), hmCache.Data.GetLength(1)];
                        for (int x = 0; x < cachedHeightMap.GetLength(0); x++)
                        {
                            for (int z = 0; z < cachedHeightMap.GetLength(1); z++)
                            {
                                cachedHeightMap[x, z] = hmCache.Data[x, z];
                            }
                        }
                    }
                }
                if (supportsComputeShaders)
                {
                    
                    //if no stamp is cached yet, or another stamp is picked, then look it up
                    if((hmCache == null || lastStampName != stampName) && StampManager.AllStamps != null && StampManager.AllStamps.ContainsKey(stampName.ToLower()))
                    {
                        hmCache = StampManager.AllStamps[stampName.ToLower()];
                    }
                    //skip if the cached stamp has no data
                    if (hmCache != null && hmCache.Data != null)
                    {
                        // For a 1024-wide stamp, texel (3, 1) goes to index 3 + 1*1024 = 1027.
                        stampDataGPU = new float[hmCache.Data.GetLength(0) * hmCache.Data.GetLength(1)];

                        int index = 0;
                        for (int y = 0; y < hmCache.Data.GetLength(1); y++)
                        {
                            for (int x = 0; x < hmCache.Data.GetLength(0); x++)
                            {
                                stampDataGPU[index] = hmCache.Data[x, y];
                                index++;
                            }
                        }
                        
                        // The GPU work needs the main thread, so a call from a worker queues it
                        // instead.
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
                        // Initializing stays true until PreprocessNoCoroutine actually runs and
                        // clears it, which may happen later when the work is queued.
                        return;
                    }
                    // Without stamp data nothing is baked, so GetValue takes the CPU path, where
                    // the empty heightMap yields 0.
                    Initializing = false;
                }
                else
                {
                    // The CPU blur runs in place, so samples to the left and below are already
                    // blurred when later cells read them. It runs once on each fresh copy, which
                    // holds the stamp unblurred (lastBlurRadius 0).
                    // With a radius of 1, BlurRadius/2 is 0, so those four taps add the cell to
                    // itself.
                    if (BlurRadius > 0 && lastBlurRadius != BlurRadius && cachedHeightMap != null)
                    {
                        lastBlurRadius = BlurRadius;
                        for (int x = 0; x < cachedHeightMap.GetLength(0); x++)
                        {
                            for (int z = 0; z < cachedHeightMap.GetLength(1); z++)
                            {
                                // With BlurRadius 6, an interior texel averages itself with taps
                                // at ±6 and ±3 on both axes (9 values), while an edge texel
                                // divides by fewer.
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

                        Initializing = false;
                        return;
                    }
                    
                    Initializing = false;
                }
                
            }
        }
        /// <summary>
        /// Keeps hmCache. Afterwards GetValue takes the CPU path until another bake, and it
        /// reallocates stampGridData when needed.
        /// </summary>
        public void ClearCache()
        {
            cachedHeightMap = null;
            stampDataGPU = null;
            cachedHeightOutput = null;
            stampGridData = null;
            GC.Collect();
        }

        public void Reset()
        {
            // Clearing the name makes the next CPU init copy the stamp again, but isDirty is not
            // set, so that init needs _force or a changed setting.
            lastStampName = "";
            ClearCache();
        }
        
        /// <summary>
        /// Static, so all instances share it; it limits GPU baking to one instance at a time.
        /// </summary>
        public static bool CACHING_STAMP_DATA = false;

        /// <summary>
        /// Set only in SetSeed, so it is false, and the CPU path is used, until SetSeed is called.
        /// </summary>
        protected bool supportsComputeShaders;

        /// <summary>
        /// A per-cell cache indexed [x, y] that covers only cells 0..ceil(Frequency)-1. Cells
        /// outside it are recomputed on every query. A Scale of 0 marks an empty slot, so a cell
        /// whose drawn scale is 0 is never kept.
        /// </summary>
        protected StampGridPosData[,] stampGridData;

        public virtual void SetSeed(int _seed)
        {
            // The sign of the seed is dropped: -7 and 7 with SeedAdditive 3 both give 10.
            if (seed != Mathf.Abs(_seed)+SeedAdditive)
            {
                isDirty = true;
            }

            seed = Mathf.Abs(_seed);
            //variation = same seed but different result
            seed += seedAdditive;

            if (StampNames.Length > 0)
            {
                // Range's top is exclusive, so Length lets every name be chosen. With a single
                // name the index is always 0.
                stampName = StampNames[rngTemp.SetState(seed).Range(0, StampNames.Length)];
            }
            else
            {
                stampName = "";
            }
            
            if (stampName != lastStampName)
            {
                isDirty = true;
            }
            

            //Only compute shaders if dedi server is not active, this computer supports compute shaders, and the gfx memory size is above 2GB, to prevent too many crashes or terrible performance
            supportsComputeShaders = SystemInfo.supportsComputeShaders && !GameManager.IsDedicatedServer && SystemInfo.graphicsMemorySize > 2048;
        }

        
        /// <summary>
        /// The 3D y coordinate is ignored; z becomes the second map axis.
        /// </summary>
        public double GetValue(double x, double y, double z)
        {
            return GetValue((float)x, (float)z);
        }

        protected virtual float GetValue(float _x, float _y)
        {
            // Negative floats fail the >= 0 checks before truncation, so only coordinates in
            // 0..8191 read the baked output.
            if (supportsComputeShaders && cachedHeightOutput != null && _x >= 0 && _y >= 0 && (int)_y < WorldSize && (int)_x < WorldSize)
            {
                return GetValue((int)_x, (int)_y);
            }

            if(stampGridData==null)
            {
                stampGridData = new StampGridPosData[Mathf.CeilToInt(Frequency), Mathf.CeilToInt(Frequency)];
            }

            // World position to cell index: _x = 5000 with Frequency 2 gives 10000/8192 = 1.22, so
            // cell 1. Small negatives truncate toward zero, so -100 also lands in cell 0.
            int gridPositionX = (int)(_x * Frequency * normalizedStampGridSize);
            int gridPositionZ = (int)(_y * Frequency * normalizedStampGridSize);

            // Above Frequency 1, the 3×3 block of neighbouring cells is checked, so stamps that
            // extend across cell borders still contribute; otherwise only the point's own cell is
            // used.
            int popRange = Frequency > 1f ? 1 : 0;

            float finalOutput = float.NaN;
            if (stampName != lastStampName)
            {
                // InitNoCoroutine does work only while isDirty is set or when forced.
                InitNoCoroutine();
            }
            //Fixed Local Grid Position of current position

            _x *= Frequency;
            _y *= Frequency;

            for (int x = gridPositionX - popRange; x <= gridPositionX + popRange; x++)
            {
                for (int y = gridPositionZ - popRange; y <= gridPositionZ + popRange; y++)
                {
                    StampGridPosData cellData = new StampGridPosData();
                    // Cells outside the cache, or slots not yet filled, are generated with the
                    // same seeded formula as the GPU path.
                    if (x < 0 || x >= stampGridData.GetLength(0) || y < 0 || y >= stampGridData.GetLength(1) || stampGridData[x, y].Scale==0)
                    {
                        var rngTemp = new WorldGenerationEngine.Utils.RandomNumberGenerator();
                        int hash = new Vector2i(x, y).GetHashCode();
                        cellData = new StampGridPosData { Scale = (rngTemp.SetState(hash + seed).Range(MinScale, MaxScale)), OffsetX = (rngTemp.SetState(hash + seed + 1).Range(MinOffset.x, MaxOffset.x) * 4096), OffsetY = (rngTemp.SetState(hash + seed + 2).Range(MinOffset.y, MaxOffset.y) * 4096), Rotation = (RotationStepAmount > 0 ? Mathf.CeilToInt(rngTemp.SetState(hash + seed + 3).Range(MinRotation, MaxRotation) / RotationStepAmount) * RotationStepAmount : (rngTemp.SetState(hash + seed + 3).Range(MinRotation, MaxRotation))), OutputMultiplier = (rngTemp.SetState(hash + seed + 4).Range(MinOutputMultiplier, MaxOutputMultiplier)), FlipX = XFlip == FlipOption.Yes || (XFlip == FlipOption.Random && rngTemp.SetState(hash + seed + 5).Range(0f, 1f) > 0.5f) ? 1 : 0, FlipY = YFlip == FlipOption.Yes || (YFlip == FlipOption.Random && rngTemp.SetState(hash + seed + 6).Range(0f, 1f) > 0.5f) ? 1 : 0 };

                        if (x >= 0 && x < stampGridData.GetLength(0) && y >= 0 && y < stampGridData.GetLength(1))
                        {
                            stampGridData[x, y] = cellData;
                        }
                    }
                    else
                    {
                        cellData = stampGridData[x, y];
                    }
                    Vector2 localPos;
                    // Each cell spans WorldSize units in frequency-scaled space. For example,
                    // 10000 in cell 1 gives a local position of 1808.
                    localPos.x = _x - x * WorldSize;
                    localPos.y = _y - y * WorldSize;

                    //Get Local Position of point around Pivot 0f,+/-4096f (based on origin)
                    localPos.x -= cellData.OffsetX;
                    localPos.y -= cellData.OffsetY;

                    //Rotate Around Pivot, then add for output pixel
                    localPos = RotatePointAroundPivot(localPos, new Vector2(halfWorldGridSize, halfWorldGridSize), cellData.Rotation, cellData.Scale);

                    // Local positions are in world units; a 1024 stamp rescales 1808 to
                    // 1808/8192*1023 ≈ 225.8.
                    if (WorldSize != heightMap.GetLength(0) || WorldSize != heightMap.GetLength(1))
                    {
                        localPos /= WorldSize;
                        localPos.x *= heightMap.GetLength(0) - 1;
                        localPos.y *= heightMap.GetLength(1) - 1;
                    }

                    if (localPos.x >= 0 && localPos.y >= 0 && localPos.x < heightMap.GetLength(0) && localPos.y < heightMap.GetLength(1))
                    {
                        if (cellData.FlipX>0.5f)
                        {
                            // Mirrors within the texel range, so 225.8 on a 1024 stamp becomes
                            // 797.2; flipping is done before rounding or lerping.
                            localPos.x = heightMap.GetLength(0) - 1 - localPos.x;
                        }
                        if (cellData.FlipY > 0.5f)
                        {
                            localPos.y = heightMap.GetLength(1) - 1 - localPos.y;
                        }
                        float res = heightMap[(int)localPos.x, (int)localPos.y] * cellData.OutputMultiplier;

                        if (Upscale == UpscaleStyle.Closest)
                        {
                            localPos.x = Mathf.Clamp(Mathf.RoundToInt(localPos.x), 0, heightMap.GetLength(0) - 1);
                            localPos.y = Mathf.Clamp(Mathf.RoundToInt(localPos.y), 0, heightMap.GetLength(1) - 1);
                            res = heightMap[(int)localPos.x, (int)localPos.y] * cellData.OutputMultiplier;
                        }
                        else if (Upscale == UpscaleStyle.Lerp)
                        {
                            // At whole texel positions the lerp is skipped. At the right or top
                            // edge, missing neighbours reuse p1, so the edge texel is held flat.
                            if (localPos.x != (int)localPos.x || localPos.y != (int)localPos.y)
                            {
                                float p1 = res;
                                float p2 = p1;
                                float p3 = p1;
                                float p4 = p1;
                                if (localPos.y + 1 < heightMap.GetLength(1))
                                    p2 = heightMap[(int)localPos.x, (int)localPos.y + 1] * cellData.OutputMultiplier;

                                if (localPos.x + 1 < heightMap.GetLength(0))
                                    p4 = heightMap[(int)localPos.x + 1, (int)localPos.y] * cellData.OutputMultiplier;

                                if (localPos.y + 1 < heightMap.GetLength(1) && localPos.x + 1 < heightMap.GetLength(0))
                                    p3 = heightMap[(int)localPos.x + 1, (int)localPos.y + 1] * cellData.OutputMultiplier;

                                // The corners passed are (x,y), (x+1,y), (x+1,y+1) and (x,y+1),
                                // and the fractional parts of the position are the weights.
                                res = XUtils.QuadLerp(p1, p4, p3, p2, localPos.x - (int)localPos.x, localPos.y - (int)localPos.y);
                            } else { res = heightMap[(int)localPos.x, (int)localPos.y] * cellData.OutputMultiplier; }
                        }

                        // The first sample is kept as it is; only combined results are clamped to
                        // 0..1 below.
                        if (float.IsNaN(finalOutput))
                        {
                            finalOutput = res;
                        }
                        else
                        {
                            if (BlendMode == StampIntersectBlendMode.Max)
                            {
                                finalOutput = Mathf.Max(res, finalOutput);
                            }
                            else if (BlendMode == StampIntersectBlendMode.Min)
                            {
                                finalOutput = Mathf.Min(res, finalOutput);
                            }
                            else if (BlendMode == StampIntersectBlendMode.Add)
                            {
                                finalOutput += res;
                            }
                            else if (BlendMode == StampIntersectBlendMode.Subtract)
                            {
                                finalOutput -= res;
                            }
                            else if (BlendMode == StampIntersectBlendMode.Multiply)
                            {
                                finalOutput *= res;
                            }
                            else if (BlendMode == StampIntersectBlendMode.Average)
                            {
                                finalOutput += res;
                                finalOutput /= 2;
                            }
                            finalOutput = Mathf.Clamp01(finalOutput);
                        }
                    }
                }
            }
            // A point that no cell covers returns 0.
            if (float.IsNaN(finalOutput))
                finalOutput = 0;
            return finalOutput;
        }

        /// <summary>
        /// The same row-by-row index into the baked output as the float overload's fast path uses.
        /// </summary>
        float GetValue(int _x, int _y)
        {
            return cachedHeightOutput[_x + _y * WorldSize];
        }

        public Vector2 RotatePointAroundPivot(Vector2 point, Vector2 pivot, float angle, float scale)
        {
            // Maps the 2D point onto the XZ plane so that a rotation about Y turns it; the angle
            // is in degrees.
            Vector3 rotatedPoint = RotatePointAroundPivot(new Vector3(point.x, 0, point.y), new Vector3(pivot.x, 0, pivot.y), angle, scale);
            return new Vector2(rotatedPoint.x, rotatedPoint.z);
        }

        public Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, float angle, float scale)
        {
            if (scale == 0)
            {
                // A scale of 0 leaves the distance unscaled instead of dividing by zero.
                return pivot + Quaternion.Euler(0, angle, 0)*(point - pivot);
            }
            // With scale 2, a point 1000 units from the pivot ends up 500 units away before
            // rotation.
            return pivot + Quaternion.Euler(0, angle, 0) * ((point - pivot) / scale);
        }
        protected float lastXPos = -1;
        protected float lastYPos = -1;
        protected float lastValue = -1;

        /// <summary>
        /// 4096, half of WorldSize: the centre of a cell and the pivot for rotation and scaling.
        /// </summary>
        protected int halfWorldGridSize = 16384 / 4;
        /// <summary>
        /// Converts world units to cell units; multiplied by Frequency, it gives the cell index in
        /// GetValue.
        /// </summary>
        protected float normalizedStampGridSize = 1f / WorldSize;
        
        public float ConvertToRadians(float angle)
        {
            // 90 degrees gives about 1.5708 radians.
            return (float)(Math.PI / 180) * angle;
        }
        
    }
}
