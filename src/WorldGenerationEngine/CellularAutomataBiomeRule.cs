/*
 * Smoothing pass over a grid already divided into biomes. Process walks the grid row by row and
 * updates it in place: an unclaimed cell (255) takes the first biome, in list order, found among
 * its eight adjacent cells, and any other cell takes the most common value within 20 cells, with
 * its own value counting once. Because updates are in place, cells already visited feed the
 * decisions for later ones. Init must run first, since it creates the tally dictionary and the
 * biome list.
 */
using System.Collections.Generic;
using UnityEngine;
using WorldGenerationEngine.Utils;
namespace WorldGenerationEngine
{
    public class CellularAutomataBiomeRule : CellularAutomataRuleset
    {
        /// <summary>
        /// Scratch tally shared by the neighbour helpers and cleared on every call; it stays null
        /// until Init runs.
        /// </summary>
        Dictionary<byte, int> biomeCounts;

        /// <summary>
        /// Static, so all instances share one list, which each Init call replaces; its order sets
        /// the priority used for unclaimed cells.
        /// </summary>
        public static List<byte> Biomes;
        public CellularAutomataBiomeRule(int _seed)
        {
            rngTemp = new RandomNumberGenerator(_seed);
        }

        public override void Init(byte[,] dataArray)
        {
            biomeCounts = new Dictionary<byte, int>();
            Biomes = new List<byte>()
            {
                SNOW, DESERT, PINE_FOREST, WASTELAND, BURNT_FOREST
            };
        }

        public override void PreProcess(byte[,] dataArray)
        {

        }

        public override void Process(byte[,] dataArray)
        {
            for (int i = 0; i < dataArray.GetLength(0); i++)
            {
                for (int j = 0; j < dataArray.GetLength(1); j++)
                {
                    if (dataArray[i, j] == 255)
                    {
                        // If no listed biome is adjacent, the cell stays 255.
                        for (int k = 0; k < Biomes.Count; k++)
                        {
                            if (GetNeighborCountWithBiome(i, j, Biomes[k], dataArray) > 0)
                            {
                                dataArray[i, j] = Biomes[k];
                                break;
                            }
                        }
                    }
                    else
                    {
                        // With radius 20 the window spans up to 41x41 cells; near edges it is
                        // clipped, so a corner cell sees 21x21 minus itself, 440 cells.
                        dataArray[i, j] = GetMostCommonNeighborBiome(i, j, dataArray[i, j], dataArray, 20);
                    }
                }
            }
        }

        public override void PostProcess(byte[,] dataArray)
        {

        }

        /// <summary>
        /// Counts cells equal to biome around the cell, centre excluded and clipped at the edges,
        /// so 0 to 8 for the default radius of 1.
        /// </summary>
        private int GetNeighborCountWithBiome(int _x, int _y, byte biome, byte[,] dataArray, int radius = 1)
        {
            int count = 0;
            for (int i = _x - radius; i <= _x + radius; i++)
            {
                for (int j = _y - radius; j <= _y + radius; j++)
                {
                    if (_x == i && _y == j) continue;
                    if (i >= 0 && j >= 0 && i < dataArray.GetLength(0) && j < dataArray.GetLength(1))
                    {
                        if (dataArray[i, j] == biome)
                        {
                            count++;
                        }

                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Seeds the passed value with one vote because the centre itself is skipped below; the
        /// winner is the highest tally other than 255, with the first key reached kept on ties, so
        /// a non-255 cell returns at least its own value.
        /// </summary>
        private byte GetMostCommonNeighborBiome(int _x, int _y, byte biome, byte[,] dataArray, int radius = 1)
        {
            biomeCounts.Clear();
            biomeCounts[biome] = 1;
            for (int i = _x - radius; i <= _x + radius; i++)
            {
                for (int j = _y - radius; j <= _y + radius; j++)
                {
                    if (_x == i && _y == j) continue;
                    if (i >= 0 && j >= 0 && i < dataArray.GetLength(0) && j < dataArray.GetLength(1))
                    {
                        if (biomeCounts.ContainsKey(dataArray[i, j]))
                        {
                            biomeCounts[dataArray[i, j]]++;
                        }
                        else
                        {
                            biomeCounts.Add(dataArray[i, j], 1);
                        }

                    }
                }
            }
            byte returnVal = 0;
            int count = 0;


            foreach (byte key in biomeCounts.Keys)
            {
                {
                    if (biomeCounts[key] > count && key != 255)
                    {
                        count = biomeCounts[key];
                        returnVal = key;
                    }
                }
            }
            return returnVal;
        }

        private byte GetMostCommonNeighborBiomeNotInList(int _x, int _y, byte biome, byte[,] dataArray, byte[] _biomesToIgnore, int radius = 1)
        {
            biomeCounts.Clear();
            biomeCounts[biome] = 1;
            List<byte> ignoreList = new List<byte>(_biomesToIgnore);
            for (int i = _x - radius; i <= _x + radius; i++)
            {
                for (int j = _y - radius; j <= _y + radius; j++)
                {
                    if (_x == i && _y == j) continue;
                    if (i >= 0 && j >= 0 && i < dataArray.GetLength(0) && j < dataArray.GetLength(1) && ignoreList.Contains(dataArray[i, j]) == false)
                    {
                        if (biomeCounts.ContainsKey(dataArray[i, j]))
                        {
                            biomeCounts[dataArray[i, j]]++;
                        }
                        else
                        {
                            biomeCounts.Add(dataArray[i, j], 0);
                        }
                    }
                }
            }
            byte returnVal = 255;
            int count = 1;


            foreach (byte key in biomeCounts.Keys)
            {
                {
                    if (biomeCounts[key] > count && key != 255)
                    {
                        count = biomeCounts[key];
                        returnVal = key;
                    }
                }
            }
            return returnVal;
        }
    }
}
