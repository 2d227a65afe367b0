/*
 * Samples a heightmap image as LibNoise noise by bilinear interpolation. Setting ImageFile or
 * ImageFile2 loads the file from the game's Data/Heightmaps folder into the static HeightData
 * grid, which every instance shares. GetValue maps world x and z to grid cells through
 * MetersPerPixel, blends the four surrounding cells with XUtils.QuadLerp, and caches the last
 * position and its result per instance.
 */
using UnityEngine;
using LibNoise;
using WorldGenerationEngine.Utils;

namespace WorldGenerationEngine.Input
{
    public class NoiseFromImage : IModule
    {
       
        /// <summary>
        /// Instance-level setter that forwards to the static ImageFile, so setting it on one
        /// instance changes the heights all instances read.
        /// </summary>
        public string ImageFile2
        {
            set
            {
                ImageFile = value;
               
            }
        }

        public static float[,] HeightData;
        public float MetersPerPixel = 1;

        public static string ImageFile
        {
            set {
                imageFile = value;

                // Loading is done on the main thread. From a worker the load is queued and the
                // setter returns at once, so HeightData keeps its previous contents, or null,
                // until that task runs.
                if (!ThreadManager.IsMainThread())
                {
                    ThreadManager.AddSingleTaskMainThread("silent_tmp_hmRead", _ =>
                    {
                        HeightData = global::Utils.ConvertDTMToHeightData(global::Utils.LoadTexture(global::Utils.GetGameDir("Data/Heightmaps") + "/" + imageFile), false);
                    }, null);

                    return;
                }

                HeightData = global::Utils.ConvertDTMToHeightData(global::Utils.LoadTexture(global::Utils.GetGameDir("Data/Heightmaps") + "/" + imageFile), false);
            }
        }

        private static string imageFile;
        
        public double GetValue(double x, double y, double z)
        {
            // The y coordinate is ignored for sampling and only takes part in the cache key.
            float _x = (float)x / MetersPerPixel;
            float _z = (float)z / MetersPerPixel;
            
            int rangeX = Mathf.FloorToInt((float)x / MetersPerPixel);
            int rangeZ = Mathf.FloorToInt((float)z / MetersPerPixel);

            // A repeated lookup at the same point returns the cached value. lastLookupPos starts
            // as NaN, so the first comparison always fails.
            if (lastLookupPos.x == (float)x && lastLookupPos.y == (float)y && lastLookupPos.z == (float)z)
            {
                return lastValue;
            }
            else
            {
                lastLookupPos = new Vector3((float)x, (float)y, (float)z);
            }
            
            // Points outside the grid read as 1.0 rather than throwing, and that value is cached
            // as well.
            if (rangeX < 0 || rangeZ < 0 || rangeX >= HeightData.GetLength(0) || rangeZ >= HeightData.GetLength(1))
            {
                lastValue = 1f;
                return 1.0;
            }

            // Example: with MetersPerPixel 2 and x 5, _x is 2.5, the cell is 2 and the blend is
            // 0.5 toward cell 3.
            westToEastPerc = _x - rangeX;
            southToNorthPerc = _z - rangeZ;

            right = HeightData[rangeX, rangeZ];
            up = HeightData[rangeX, rangeZ];
            upright = HeightData[rangeX, rangeZ];
            
            // On the last row or column the missing neighbours fall back to the cell itself, so
            // edges stay flat instead of reading past the array.
            if (rangeX + 1 < HeightData.GetLength(0))
            {
                right = HeightData[rangeX + 1, rangeZ];
            }

            if (rangeZ + 1 < HeightData.GetLength(1))
            {
                up = HeightData[rangeX, rangeZ + 1];
            }

            if (rangeX + 1 < HeightData.GetLength(0) && rangeZ + 1 < HeightData.GetLength(1))
            {
                upright = HeightData[rangeX + 1, rangeZ + 1];
            }

            lastValue = XUtils.QuadLerp(HeightData[rangeX, rangeZ], right, upright, up, westToEastPerc, southToNorthPerc);
            return lastValue;
        }

        private float right = 0;
        private float up = 0; 
        private float upright = 0;

        private float westToEastPerc = 0;
        private float southToNorthPerc = 0;

        private Vector3 lastLookupPos = new Vector3(float.NaN, float.NaN, float.NaN);
        private float lastValue;
    }
}
