/*
 * Partitions a byte grid into the five biome regions by seeded growth. Init turns each biome's
 * weight into a cell quota, marks every cell 255 as unclaimed and places one seed per biome at an
 * edge, corner or centre point. PreProcess then grows all biomes in rounds from their frontier
 * lists, each frontier cell trying to claim one random empty cell nearby, until quotas run out or
 * growth stalls. It finishes by giving any still-unclaimed cell the most common claimed value
 * within 20 cells. Init must run before PreProcess, since it creates the frontier lists, quotas
 * and counters that PreProcess consumes.
 */
using System.Collections.Generic;
using UnityEngine;
using UniLinq;
using WorldGenerationEngine.Utils;
namespace WorldGenerationEngine
{
    public class BiomeRuleGrowBiomes : CellularAutomataRuleset
    {
        /// <summary>
        /// Number of cells in the grid; together with currentCount, which counts cells claimed
        /// during growth, it ends the growth loop once every cell is claimed.
        /// </summary>
        private int TotalCount;
        private int currentCount;
        /// <summary>
        /// Per-biome frontier: cells of that biome from which growth is attempted. An entry set to
        /// null marks a biome whose quota is used up, and that biome is skipped in every later
        /// round.
        /// </summary>
        private Dictionary<byte, List<Vector2i>> FilledBiomes;
        /// <summary>
        /// Cells each biome may still claim, decremented on every claim.
        /// </summary>
        private Dictionary<byte, int> BiomeCounts;
        private List<Vector2Int> StartPositions;

        private int Seed;

        /// <summary>
        /// Order pairs with StartPositions in Init: Biomes[i] is seeded at StartPositions[i].
        /// </summary>
        public static List<byte> Biomes = new List<byte>()
        {
           SNOW, DESERT, PINE_FOREST, WASTELAND, BURNT_FOREST
        };

        //Biome weight
        private Dictionary<byte, float> BiomeWeights = new Dictionary<byte, float>()
        {
            { SNOW, GenerationRules.SnowWeight},
            { DESERT, GenerationRules.DesertWeight},
            { PINE_FOREST, GenerationRules.PineForestWeight},
            { WASTELAND, GenerationRules.WastelandWeight},
            { BURNT_FOREST, GenerationRules.BurntForestWeight}
        };

        /// <summary>
        /// The first eight offsets are the adjacent cells and the last eight are the cells two
        /// steps away along the same axes and diagonals, so growth can jump over a cell and leave
        /// gaps for the final fill.
        /// </summary>
        private Vector2i[] Directions = new Vector2i[]
        {
            new Vector2i(0, 1),
            new Vector2i(1, 1),
            new Vector2i(1, 0),
            new Vector2i(1, -1),
            new Vector2i(0, -1),
            new Vector2i(-1, -1),
            new Vector2i(-1, 0),
            new Vector2i(-1, 1),
            new Vector2i(0, 2),
            new Vector2i(2, 2),
            new Vector2i(2, 0),
            new Vector2i(2, -2),
            new Vector2i(0, -2),
            new Vector2i(-2, -2),
            new Vector2i(-2, 0),
            new Vector2i(-2, 2),
        };
        public BiomeRuleGrowBiomes(int _seed)
        {
            // The stored seed is passed to every shuffle, while rngTemp supplies the layout and
            // direction draws.
            Seed = _seed;
            rngTemp = new RandomNumberGenerator(_seed);
        }

        public override void Init(byte[,] dataArray)
        {
            FilledBiomes = new Dictionary<byte, List<Vector2i>>();
            TotalCount = dataArray.GetLength(0) * dataArray.GetLength(1);
            currentCount = 0;

            // Weights are normalised in place so they sum to 1; for example weights 4, 1, 1, 1, 1
            // become 0.5 and 0.125 each, which on a 64x64 grid (4096 cells) give quotas of 2048
            // and 512.
            float totalWeight = 0.0f;
            for (int i = 0; i < Biomes.Count; i++)
            {
                totalWeight += BiomeWeights[Biomes[i]];
            }

            for (int i = 0; i < Biomes.Count; i++)
            {
                BiomeWeights[Biomes[i]] = BiomeWeights[Biomes[i]] / totalWeight;
            }


            // Quotas are floored, so their sum can fall short of TotalCount; the fill after the
            // growth loop covers those leftover cells.
            BiomeCounts = new Dictionary<byte, int>()
            {
                { SNOW, Mathf.FloorToInt(BiomeWeights[SNOW] * TotalCount) },
                { DESERT, Mathf.FloorToInt(BiomeWeights[DESERT]*TotalCount) },
                { PINE_FOREST, Mathf.FloorToInt(BiomeWeights[PINE_FOREST]*TotalCount) },
                { WASTELAND, Mathf.FloorToInt(BiomeWeights[WASTELAND]*TotalCount) },
                { BURNT_FOREST, Mathf.FloorToInt(BiomeWeights[BURNT_FOREST]*TotalCount) },
            };

            // Width and height are length - 1, so xMax and yMax are the last valid indices; for a
            // 100x100 grid the centre is 49.5, which casts to 49.
            RectInt bounds = new RectInt(0, 0, dataArray.GetLength(0) - 1, dataArray.GetLength(1) - 1);

            //Needs shuffling because otherwise it is too deterministic

            if (rngTemp.NextDouble() > 0.5f)
            {
                // Roughly half the time the seeds use the two yMin corners and the left and right
                // edge midpoints; otherwise a second draw picks the four edge midpoints (about 3/8
                // overall) or the four corners (about 1/8).
                StartPositions = new List<Vector2Int>()
                {
                    new Vector2Int(bounds.xMin, bounds.yMin),
                    new Vector2Int(bounds.xMax, bounds.yMin),
                    new Vector2Int(bounds.xMin, (int)bounds.center.y),
                    new Vector2Int(bounds.xMax, (int)bounds.center.y)
                };
            }
            else
            {

                if (rngTemp.NextDouble() > 0.25f)
                {
                    StartPositions = new List<Vector2Int>()
                    {
                        new Vector2Int(bounds.xMin, (int)bounds.center.y),
                        new Vector2Int((int)bounds.center.x, bounds.yMax),
                        new Vector2Int(bounds.xMax, (int)bounds.center.y),
                        new Vector2Int((int)bounds.center.x, bounds.yMin)
                    };
                }
                else
                {
                    StartPositions = new List<Vector2Int>()
                    {
                        new Vector2Int(bounds.xMin, bounds.yMin),
                        new Vector2Int(bounds.xMin, bounds.yMax),
                        new Vector2Int(bounds.xMax, bounds.yMin),
                        new Vector2Int(bounds.xMax, bounds.yMax),
                    };
                }
            }

            // After the four layout points are shuffled, the centre is inserted at index 2, giving
            // five points for five biomes, so Biomes[2] (PINE_FOREST) always starts at the grid
            // centre.
            XUtils.Shuffle(Seed, ref StartPositions);
            StartPositions.Insert(2, new Vector2Int((int)bounds.center.x, (int)bounds.center.y));
            for (int i = 0; i < dataArray.GetLength(0); i++)
            {
                for (int j = 0; j < dataArray.GetLength(1); j++)
                {
                    // 255 marks an unclaimed cell; the growth loop, frontier pruning and final
                    // fill all test for it.
                    dataArray[i, j] = 255;
                }
            }

            // Each seed claims its cell, starts its biome's frontier and counts against both its
            // quota and currentCount, so growth begins with five claimed cells.
            for (int i = 0; i < Biomes.Count; i++)
            {
                Vector2i pos = new Vector2i(StartPositions[i].x, StartPositions[i].y);
                dataArray[pos.x, pos.y] = Biomes[i];
                if (FilledBiomes.ContainsKey(Biomes[i]) == false || FilledBiomes[Biomes[i]] == null)
                {
                    FilledBiomes[Biomes[i]] = new List<Vector2i>();
                }
                FilledBiomes[Biomes[i]].Add(pos);
                BiomeCounts[Biomes[i]]--;
                currentCount++;
            }
        }

        public override void PreProcess(byte[,] dataArray)
        {
            {
                int idleRounds = 0;
                byte biome = 0;
                bool nothingGrew = true;
                // Runs whole rounds until every cell is claimed or 50 rounds in a row claim
                // nothing; the second limit is what ends the loop when all quotas are spent but
                // the floored quotas left cells unclaimed.
                while (currentCount < TotalCount && idleRounds < 50)
                {
                    nothingGrew = true;
                    for (int i = 0; i < Biomes.Count; i++)
                    {
                        if (FilledBiomes[Biomes[i]] != null)
                        {
                            biome = Biomes[i];
                            // Pruning keeps only frontier cells that have an empty cell among
                            // their eight adjacent neighbours, so interior cells stop being
                            // retried.
                            FilledBiomes[biome] = FilledBiomes[biome].Where(position => GetNeighborCountWithBiome(position.x, position.y, 255, dataArray) != 0).ToList();
                            List<Vector2i> filled = FilledBiomes[biome];
                            XUtils.Shuffle(Seed, ref filled);
                            FilledBiomes[biome] = filled;
                            // An empty frontier skips the biome for this round without retiring
                            // it.
                            if (FilledBiomes[biome].Count == 0)
                            {
                                //Give up
                                continue;
                            }

                            // A spent quota retires the biome by nulling its frontier, which the
                            // null check above then skips in every later round.
                            if (BiomeCounts[biome] <= 0)
                            {
                                //Give up
                                FilledBiomes[biome] = null;
                                continue;
                            }

                            // Count is read on every pass, so cells appended below are visited in
                            // this same round and a biome can advance several steps per round.
                            for (int j = 0; j < FilledBiomes[biome].Count; j++)
                            {

                                if (BiomeCounts[biome] <= 0)
                                {
                                    break;
                                }
                                // Picks one of the sixteen offsets for this frontier cell: a draw
                                // in 0..99 taken modulo 16.
                                int randDir = rngTemp.NextInt(0, 100) % Directions.Length;
                                Vector2i fill = FilledBiomes[biome][j] + Directions[randDir];
                                // Offsets of two can step off the grid, so the target is
                                // bounds-checked before it is read.
                                if (fill.x >= 0 && fill.y >= 0 && fill.x < dataArray.GetLength(0) && fill.y < dataArray.GetLength(1))
                                {
                                    if (dataArray[fill.x, fill.y] == 255)
                                    {
                                        dataArray[fill.x, fill.y] = biome;
                                        BiomeCounts[biome]--;
                                        FilledBiomes[biome].Add(fill);
                                        currentCount++;
                                        nothingGrew = false;
                                    }
                                }
                            }
                        }
                    }
                    // Any claim in the round resets the idle counter; only consecutive empty
                    // rounds count toward the limit of 50.
                    if (nothingGrew)
                    {
                        idleRounds++;
                    }
                    else
                    {
                        idleRounds = 0;
                    }

                }
                bool allowAnything = true;

                // Final fill, row by row and in place: each still-empty cell takes the most common
                // claimed value within 20 cells, so cells filled earlier in this scan also count
                // toward later ones.
                for (int i = 0; i < dataArray.GetLength(0); i++)
                {
                    for (int j = 0; j < dataArray.GetLength(1); j++)
                    {
                        if (dataArray[i, j] == 255)
                        {
                            // The cell's own value, 255, is passed as the seed vote and is dropped
                            // by the 255 check, so only claimed neighbours decide.
                            biome = GetMostCommonNeighborBiome(i, j, dataArray[i, j], dataArray, 20);
                            // When the 41x41 window holds no claimed cell the helper returns 0,
                            // which is not a biome key, and the cell stays 255.
                            if (BiomeCounts.ContainsKey(biome) == false)
                            {
                                continue;
                            }
                            if (BiomeCounts[biome] > 0 || allowAnything)
                            {
                                dataArray[i, j] = biome;
                                BiomeCounts[biome]--;
                            }
                            else
                            {
                                int min = TotalCount;
                                for (int k = 0; k < Biomes.Count; k++)
                                {
                                    if (BiomeCounts[Biomes[k]] > 0 && BiomeCounts[Biomes[k]] < min)
                                    {
                                        min = BiomeCounts[Biomes[k]];
                                        biome = Biomes[k];
                                    }
                                }
                                dataArray[i, j] = biome;
                                BiomeCounts[biome]--;
                            }
                        }
                    }
                }
            }
        }

        public override void Process(byte[,] dataArray)
        {

        }

        public override void PostProcess(byte[,] dataArray)
        {

        }

        /// <summary>
        /// Counts cells equal to biome in the (2*radius+1) square around (_x, _y), excluding the
        /// centre and clipped at the grid edges; with radius 1 the result is 0 to 8.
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
        /// Scratch dictionary for GetMostCommonNeighborBiome, created on the first call and cleared
        /// on each later one.
        /// </summary>
        Dictionary<byte, int> neighborCounts;
        /// <summary>
        /// Tallies every value in the square window around the cell plus one vote for the passed
        /// biome, and returns the value with the highest tally other than 255, or 0 when there is
        /// none.
        /// </summary>
        private byte GetMostCommonNeighborBiome(int _x, int _y, byte biome, byte[,] dataArray, int radius = 1)
        {
            if (neighborCounts == null)
            {
                neighborCounts = new Dictionary<byte, int>();
            }
            else
            {
                neighborCounts.Clear();
            }
            neighborCounts[biome] = 1;
            for (int i = _x - radius; i <= _x + radius; i++)
            {
                for (int j = _y - radius; j <= _y + radius; j++)
                {
                    if (_x == i && _y == j) continue;
                    if (i >= 0 && j >= 0 && i < dataArray.GetLength(0) && j < dataArray.GetLength(1))
                    {
                        if (neighborCounts.ContainsKey(dataArray[i, j]))
                        {
                            neighborCounts[dataArray[i, j]]++;
                        }
                        else
                        {
                            neighborCounts.Add(dataArray[i, j], 1);
                        }

                    }
                }
            }
            byte returnVal = 0;
            int count = 0;


            foreach (byte key in neighborCounts.Keys)
            {
                {
                    // Strict > keeps the first key reached among equal tallies.
                    if (neighborCounts[key] > count && key != 255)
                    {
                        count = neighborCounts[key];
                        returnVal = key;
                    }
                }
            }
            return returnVal;
        }
    }
}
