/*
 * Turns a seed into a float map: a rule-based generator fills a byte grid, and each byte is then
 * mapped to a weight. The map and its seed are cached in static fields, so a repeat call with the
 * same seed returns the same array without rebuilding it.
 */
using System.Diagnostics;

using UnityEngine;

using LibNoise;

namespace WorldGenerationEngine
{
    public static class BiomeMapGenerator
    {
        static float[,] biomeOutput;
        static int seed;

        public static float[,] Generate(int _seed, int _width = 1024, int _height = 1024)
        {
            // A later call with the same seed but other dimensions still returns the array of the
            // first size.
            if (_seed != seed || biomeOutput == null)
            {
                seed = _seed;
                biomeOutput = new float[_width, _height];

                byte[,] rawBiomeOutput = new byte[_width, _height];

                //Generate biomeblends
                RuleBasedSocketDataGenerator biomeGenerator = new RuleBasedSocketDataGenerator(_seed);
                // The stages run in this order on one byte grid, and the mapping below then reads
                // that grid.
                biomeGenerator.Init(rawBiomeOutput);
                biomeGenerator.PreProcess(rawBiomeOutput);
                biomeGenerator.Process(rawBiomeOutput);
                biomeGenerator.PostProcess(rawBiomeOutput);
                for (int x = 0; x < biomeOutput.GetLength(0); x++)
                {
                    for (int y = 0; y < biomeOutput.GetLength(1); y++)
                    {
                        // A value of 1 or any unlisted value gives 1, 5 gives 0, and 3, 9 and 8
                        // give 0.5, 0.3 and 0.15, so a cell holding 9 becomes 0.3.
                        switch (rawBiomeOutput[x,y])
                        {
                            case 1:
                                biomeOutput[x,y] = 1;
                                break;
                            case 5:
                                biomeOutput[x,y] = 0;
                                break;
                            case 3:
                                biomeOutput[x,y] = 0.5f;
                                break;
                            case 9:
                                biomeOutput[x,y] = 0.3f;
                                break;
                            case 8:
                                biomeOutput[x,y] = 0.15f;
                                break;
                            default:
                                biomeOutput[x,y] = 1;
                                break;
                        }
                    }
                }
            }
            return biomeOutput;
        }

        
    }
}
