/*
 * Holds the settings and shared state for one world generation run: seed, world size, feature
 * toggles, biome weights, output map textures and their raw data arrays, and a grid of sockets.
 * The constructor derives the numeric seed, world name, random generator and socket grid from the
 * seed string, and allocates the map textures. ResetRules rebuilds the same state for a new seed
 * and size, destroying the old textures first. Sockets can be looked up by grid cell, by world
 * position or by a flat ID. Ruleset access forwards to WorldGenerationRules.Instance rather than
 * holding a copy.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using WorldGenerationEngine.Input;

namespace WorldGenerationEngine
{
    public class GenerationRules
    {
        public static GenerationRules Instance;

        public static bool TerrainsAndBiomesOnly = false;

        public static float SnowWeight = 1f;
        public static float DesertWeight = 1f;
        public static float PineForestWeight = 2f;
        public static float WastelandWeight = 1f;
        public static float BurntForestWeight = 1f;
        public static float WaterLevel = -1f;
        public bool GenerateSockets = true;
        public bool GenerateTerrain = true;
        public bool GenerateBiomes = true;
        /// <summary>
        /// These initializers read TerrainsAndBiomesOnly when each instance is constructed, so
        /// changing that static later does not affect rules objects that already exist.
        /// </summary>
        public bool GenerateInterstates = !TerrainsAndBiomesOnly;
        public bool GenerateHighways = !TerrainsAndBiomesOnly;
        public bool GeneratePOIs = !TerrainsAndBiomesOnly;
        public bool GenerateHubs = !TerrainsAndBiomesOnly;
        public bool GenerateWilderness = !TerrainsAndBiomesOnly;
        public bool GenerateTraders = !TerrainsAndBiomesOnly;

        public bool ExportPNGHeightmap = false;
        public bool ExportDataAutomatically = true;
        public bool ExportRawHeightmap = true;
        [Obsolete("Heightmap now exported as Raw only")]
        public bool GenerateTerrainAsTGA = false;
        [Obsolete("Heightmap now exported as Raw only")]
        public bool UsePartialHeightMap = false;
        [Obsolete("Heightmap now exported as Raw only")]
        public bool UseTwoChannelHeightMap = false;
        public string OriginalSeedString = "";

        public bool OutputTerrain = true;
        public bool OutputBiomes = true;

        // Debug Settings
        public bool DrawRoadDebugOverlay;
        public bool DrawZoneOverlay;
        public bool DrawPopulationDensity;
        public bool DrawLotOverlay;
        public bool DrawHubOverlay;
        public bool DediVerbose;

        public Texture2D TerrainMap;
        public float[,] HeightData;
        public Texture2D BiomeMap;
        public byte[,] BiomeData;
        public Texture2D SplatMap1;
        public byte[,] SplatMap1Data;
        public Texture2D SplatMap2;
        public byte[,] SplatMap2Data;
        public Texture2D SplatMap3;
        public byte[,] SplatMap3Data;
        public bool SplatMap3AsTGA;
        public Texture2D SplatMap3DisplayTex;
        public Texture2D RadiationMap;
        public byte[,] RadiationData;
        public int WorldSize { get; private set; } = 8192;
        public string WorldName { get; private set; }
        public int Seed { get; private set; } = 0;
        public List<WaterInfo> WaterSources;
        /// <summary>
        /// These three properties read WorldGenerationRules.Instance on every access, so a change
        /// made through SetRulesetName shows up here at once.
        /// </summary>
        public string RulesetName => RuleInstance.RulesetName;
        public Ruleset CurrentRuleset => RuleInstance.CurrentRuleset;
        public WorldGenerationRules RuleInstance => WorldGenerationRules.Instance;
        public DynamicPrefabDecorator PrefabDecorator { get; private set; }
        public Utils.RandomNumberGenerator Random { get; private set; }
        public struct PlayerSpawn {
            public Vector3 Position;
            public float Rotation;

            /// <summary>
            /// Rotation holds the yaw angle passed as _yRotation.
            /// </summary>
            public PlayerSpawn(Vector3 _position, float _yRotation) {
                this.Position = _position;
                this.Rotation = _yRotation;
            }
        }
        public List<PlayerSpawn> PlayerSpawns;

        public RandomTownNameGenerator TownNameGenerator;
        public SocketUtils.IRoadCreator TownStreetGenerator;
        #region SOCKETS
        public Socket[,] Sockets;
        public int TotalSocketCount;
        /// <summary>
        /// Returns false both when the cell lies outside the grid and when the cell is in range but
        /// still null.
        /// </summary>
        public bool TryGetSocketByGridPos(int _x, int _y, out Socket _socket)
        {
            _socket = null;
            if (_x >= Sockets.GetLength(0) || _x < 0) return false;
            if (_y >= Sockets.GetLength(1) || _y < 0) return false;
            _socket = Sockets[_x, _y];
            return _socket != null;
        }
        /// <summary>
        /// Gets a socket by it's world position
        /// </summary>
        /// <param name="_x">World x position</param>
        /// <param name="_y">World y position</param>
        /// <param name="_socket"></param>
        /// <returns>True if a socket was found</returns>
        public bool TryGetSocketByWorldPos(int _x, int _y, out Socket _socket, bool _centeredWorldPosition = false)
        {
            if (_centeredWorldPosition)
            {
                // Centered coordinates run from -WorldSize/2 upward; with a size of 8192, -4096
                // becomes 0 and 4095 becomes 8191.
                _x += WorldSize / 2;
                _y += WorldSize / 2;
            }
            // Each socket covers 8 world units, so world 100 maps to cell 12; -1 to -8 map to
            // cell -1 and are rejected.
            return TryGetSocketByGridPos(Mathf.FloorToInt(_x / 8f), Mathf.FloorToInt(_y / 8f), out _socket);
        }

        public bool TryGetSocketByID(int _id, out Socket _socket)
        {
            // IDs are laid out by first index, then second: with a second dimension of 1024, ID
            // 2050 gives x = 2 and y = 2. Any negative ID gives a negative x or y and is rejected
            // by the bounds check.
            int x = _id / Sockets.GetLength(1);
            int y = _id % Sockets.GetLength(1);
            return TryGetSocketByGridPos(x, y, out _socket);
        }
        #endregion
        
        /// <summary>
        /// Only names that are already keys in Rulesets are accepted; an unknown name returns false
        /// and leaves the current ruleset unchanged.
        /// </summary>
        public bool SetRulesetName(string _ruleset) {
            if (RuleInstance.Rulesets.ContainsKey(_ruleset)) {
                RuleInstance.RulesetName = _ruleset;
                return true;
            }
            return false;
        }
        public int SocketBorderDistance = 10;
        #region Biome Colours
        public Color SNOWGROUND = new Color(1, 1, 1, 0);
        public Color FORESTGROUND = new Color(0, 1, 1, 0);
        public Color BURNTGROUND = new Color(1, 0, 1, 0);
        public Color WASTELANDGROUND = new Color(0, 0, 1, 1);
        public Color DESERTGROUND = new Color(1, 1, 0, 0);
        public Color ASPHALTGROUND = new Color(1, 0, 0, 0);
        public Color GRAVELGROUND = new Color(0, 1, 0, 0);
        public Color DIRTGROUND = new Color(0, 0, 1, 0);
        public Color SIDEWALKGROUND = new Color(0, 0, 0, 1);
        #endregion

        public GenerationRules(string _worldSeed, int _worldSize = 8192) {
            OriginalSeedString = _worldSeed;
            // The numeric seed comes from the string's hash, so a null seed string throws here
            // before any other state is set.
            Seed = _worldSeed.GetHashCode();
            WorldName = GetGeneratedWorldName(_worldSeed, _worldSize, Seed);
            WorldSize = _worldSize;
            PrefabDecorator = new DynamicPrefabDecorator();
            Random = new Utils.RandomNumberGenerator(Seed);
            TownNameGenerator = new RandomTownNameGenerator();
            TownStreetGenerator = new SocketUtils.RoadCreator();
            // TotalSocketCount is the product of the two grid dimensions, so valid socket IDs run
            // from 0 to TotalSocketCount - 1.
            Sockets = new Socket[WorldSize / Socket.Size, WorldSize / Socket.Size];
            TotalSocketCount = Sockets.GetLength(0) * Sockets.GetLength(1);
            WaterSources = new List<WaterInfo>();
            TerrainMap = new Texture2D(WorldSize, WorldSize, TextureFormat.RGBA32, false);
            BiomeMap = new Texture2D(WorldSize, WorldSize);
            SplatMap3 = new Texture2D(WorldSize, WorldSize, TextureFormat.RGBA32, false);
            SplatMap3DisplayTex = new Texture2D(WorldSize, WorldSize, TextureFormat.RGBA32, false);
            // The radiation map is one sixteenth of the world size on each side, so 8192 gives 512
            // by 512.
            RadiationMap = new Texture2D(Mathf.FloorToInt(WorldSize / 16f), Mathf.FloorToInt(WorldSize / 16f), TextureFormat.RGBA32, false);
        }
        /// <summary>
        /// Rebuilds the seed-derived state the same way the constructor does. WorldSize must be
        /// assigned before the socket grid and textures, because their sizes are read from it.
        /// </summary>
        public void ResetRules(string _worldSeed, int _worldSize = 8192) {
            Seed = _worldSeed.GetHashCode();
            WorldName = GetGeneratedWorldName(_worldSeed, _worldSize, Seed);
            WorldSize = _worldSize;
            PrefabDecorator = new DynamicPrefabDecorator();
            Random = new Utils.RandomNumberGenerator(Seed);
            TownNameGenerator = new RandomTownNameGenerator();
            TownStreetGenerator = new SocketUtils.RoadCreator();
            Sockets = new Socket[WorldSize / Socket.Size, WorldSize / Socket.Size];
            TotalSocketCount = Sockets.GetLength(0) * Sockets.GetLength(1);
            WaterSources = new List<WaterInfo>();
            // The old maps hold native memory until they are destroyed.
            UnityEngine.Object.Destroy(TerrainMap);
            UnityEngine.Object.Destroy(BiomeMap);
            UnityEngine.Object.Destroy(SplatMap3);
            UnityEngine.Object.Destroy(SplatMap3DisplayTex);
            UnityEngine.Object.Destroy(RadiationMap);
            // The replacement textures are allocated at the new world size.
            TerrainMap = new Texture2D(WorldSize, WorldSize, TextureFormat.RGBA32, false);
            BiomeMap = new Texture2D(WorldSize, WorldSize);
            SplatMap3 = new Texture2D(WorldSize, WorldSize, TextureFormat.RGBA32, false);
            SplatMap3DisplayTex = new Texture2D(WorldSize, WorldSize, TextureFormat.RGBA32, false);
            RadiationMap = new Texture2D(Mathf.FloorToInt(WorldSize / 16f), Mathf.FloorToInt(WorldSize / 16f), TextureFormat.RGBA32, false);
        }
        public static string GetGeneratedWorldName(string _worldSeedName, int _worldSize = 8192, int _worldSeed = 0) {
            // A nonzero numeric seed is used as given; zero means no seed was passed, and the name
            // string is hashed instead.
            int seed = (_worldSeed != 0) ? _worldSeed : _worldSeedName.GetHashCode();
            NameGeneratorBase newnamegen = new RandomCountyNameGenerator();
            // The world size is added to the seed, so the same seed at a different size gives the
            // generator a different value; for example seed 100 at size 8192 passes 8292. The sum
            // wraps silently if it overflows.
            return newnamegen.GetName(seed + _worldSize);
        }
    }
}
