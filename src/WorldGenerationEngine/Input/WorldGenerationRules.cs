/*
 * Holds named world-generation rule tables and makes seeded, weighted random picks from them.
 * WorldGenerationRules keeps one dictionary per rule kind, reached through a shared static
 * Instance. Ruleset, CellRule, HubRule, WildernessRule, PrefabSpawnRule and PrefabInfo each keep
 * their own weights by name, roll once against a generator reseeded from the caller's seed plus
 * the hash of the position's text, and then resolve the chosen name through the Instance tables,
 * so those tables must be filled before any pick. A PrefabInfo either stands for one prefab,
 * checked against township, zone, biome, size, height, spawn counts and repeat spacing, or, when
 * FilteredList is set, forwards to the members of the PrefabSpawnRule with the same name.
 * PrefabLoader separately reads prefab definitions from the game's Data/Prefabs folder.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using WorldGenerationEngine.Utils;
using WorldGenerationEngine;
using System;

namespace WorldGenerationEngine.Input
{
    /// <summary>
    /// Keyed tables for every rule kind, shared through the static Instance. The weighted pickers
    /// below look rolled names up here, and in their loops a rolled name that has no entry here is
    /// passed over.
    /// </summary>
    public class WorldGenerationRules
    {
        /// <summary>
        /// Backing field for Instance; in this code it is assigned only through the Instance
        /// setter.
        /// </summary>
        private static WorldGenerationRules instance;
        //Active ruleset
        public string RulesetName;
        //Available rulesets indexed by name
        public Dictionary<string, Ruleset> Rulesets;
        //Available cell rules indexed by name
        public Dictionary<string, CellRule> CellRules;
        //Available hub rules indexed by name
        public Dictionary<string, HubRule> HubRules;
        //Available wilderness rules indexed by name
        public Dictionary<string, WildernessRule> WildernessRules;
        //Available prefab spawn rules indexed by name
        public Dictionary<string, PrefabSpawnRule> PrefabSpawnRules;

        public Dictionary<string, PrefabInfo> Prefabs;
        //Available biome spawn rules indexed by name
        public Dictionary<string, BiomeSpawnRule> BiomeSpawnRules;
        //Available hub layout rules indexed by name
        public Dictionary<string, HubLayout> HubLayouts;
        //Available TerrainGenerator rules indexed by name
        public Dictionary<string, TGMCustom> TerrainGenerators;
        //Available BiomeGenerator rules indexed by name
        public Dictionary<string, TGMCustom> BiomeGenerators;

        public static WorldGenerationRules Instance
        {
            get {
                if (instance != null)
                    return instance;
                // With no instance yet, this reload is triggered and the field is read again, so
                // the getter returns null unless that call, or something it runs, assigns
                // Instance.
                WorldStaticData.Reset("rwgmixer");
                return instance;
            }
            set {
                instance = value;
            }
        }

       /// <summary>
       /// Resolves RulesetName in Rulesets. A null name is replaced by "vanilla" and kept, so
       /// reading this property changes state. A null table or a name with no entry gives null
       /// rather than throwing.
       /// </summary>
       public Ruleset CurrentRuleset
        {
            get {
                if (this.RulesetName == null)
                {
                    this.RulesetName = "vanilla";
                }
                if (this.Rulesets == null)
                {
                    return null;
                }
                if (!this.Rulesets.ContainsKey(this.RulesetName))
                {
                    return null;
                }
                return this.Rulesets[this.RulesetName];
            }
        }

        /// <summary>
        /// Same pattern one level down: the current ruleset's TerrainGenerator name is looked up in
        /// TerrainGenerators, with a null name set to "vanilla" on the ruleset itself. Null comes
        /// back when there is no current ruleset, no table or no matching key.
        /// </summary>
        public TGMCustom CurrentTerrainGenerator
        {
            get
            {
                if (this.CurrentRuleset == null)
                {
                    return null;
                }
                if (this.CurrentRuleset.TerrainGenerator == null)
                {
                    this.CurrentRuleset.TerrainGenerator = "vanilla";
                }
                if (this.TerrainGenerators == null)
                {
                    return null;
                }
                if (!this.TerrainGenerators.ContainsKey(this.CurrentRuleset.TerrainGenerator))
                {
                    return null;
                }
                return this.TerrainGenerators[this.CurrentRuleset.TerrainGenerator];
            }
        }

        /// <summary>
        /// Mirrors CurrentTerrainGenerator, using the ruleset's BiomeGenerator name and the
        /// BiomeGenerators table.
        /// </summary>
        public TGMCustom CurrentBiomeGenerator
        {
            get
            {
                if (this.CurrentRuleset == null)
                {
                    return null;
                }
                if (this.CurrentRuleset.BiomeGenerator == null)
                {
                    this.CurrentRuleset.BiomeGenerator = "vanilla";
                }
                if (this.BiomeGenerators == null)
                {
                    return null;
                }
                if (!this.BiomeGenerators.ContainsKey(this.CurrentRuleset.BiomeGenerator))
                {
                    return null;
                }
                return this.BiomeGenerators[this.CurrentRuleset.BiomeGenerator];
            }
        }
        /// <summary>
        /// Every table starts empty rather than null, so ContainsKey and Count work before anything
        /// is loaded. RulesetName stays null until CurrentRuleset defaults it.
        /// </summary>
        public WorldGenerationRules()
        {
            Rulesets = new Dictionary<string, Ruleset>();
            CellRules = new Dictionary<string, CellRule>();
            HubRules = new Dictionary<string, HubRule>();
            WildernessRules = new Dictionary<string, WildernessRule>();
            PrefabSpawnRules = new Dictionary<string, PrefabSpawnRule>();
            Prefabs = new Dictionary<string, PrefabInfo>();
            BiomeSpawnRules = new Dictionary<string, BiomeSpawnRule>();
            HubLayouts = new Dictionary<string, HubLayout>();
            TerrainGenerators = new Dictionary<string, TGMCustom>();
            BiomeGenerators = new Dictionary<string, TGMCustom>();
        }
    }

    /// <summary>
    /// Per-entry filter for a named rule. In Ruleset.GetRandomCellRule, an entry whose
    /// HasGridPosition is set and whose GridPosition equals the cell's grid position wins outright.
    /// Otherwise Probability is its weight; it defaults to 1, so unset entries weigh the same.
    /// </summary>
    public class FilterData
    {
        public bool HasGridPosition;
        public Vector2 GridPosition;
        public float Probability = 1.0f;
    }

    /// <summary>
    /// Describes the layout of the world and the rules that affect how cells and hubs are generated
    /// </summary>
    public class Ruleset
    {
        public string Name;
        public int CellCacheSize;
        public int CellSize;
        public float CellOffset;
        /// <summary>
        /// Default keys into WorldGenerationRules.TerrainGenerators and BiomeGenerators, read
        /// through CurrentTerrainGenerator and CurrentBiomeGenerator.
        /// </summary>
        public string TerrainGenerator = "vanilla";
        public string BiomeGenerator = "vanilla";

        public Dictionary<string, FilterData> CellRules;
        private RandomNumberGenerator random;
        /// <summary>
        /// Chooses the cell rule for one grid cell. A grid-pinned entry is returned first.
        /// Otherwise each entry's Probability is divided by the sum of all of them, and one roll
        /// against the running sum decides. Example: weights 1 and 3 give thresholds 0.25 and 1.0,
        /// so a roll of 0.3 picks the second entry.
        /// </summary>
        public CellRule GetRandomCellRule(Vector2i _gridPos, int _seed)
        {
            // The generator is kept on the ruleset and reseeded on every call from _seed plus the
            // hash of the grid position's string. The int sum wraps on overflow under C#'s default
            // unchecked arithmetic.
            if (random == null)
                random = new RandomNumberGenerator(_seed + _gridPos.ToString().GetHashCode());
            else
                random.SetSeed(_seed + _gridPos.ToString().GetHashCode());

            Vector2 gridPos = new Vector2(_gridPos.x, _gridPos.y);

            float totalProb = 0;
            // A pinned match returns at once. Entries pinned to other cells still add their
            // Probability to totalProb, so they also take part in the weighted roll below.
            foreach (KeyValuePair<string, FilterData> kv in CellRules)
            {
                FilterData filterData = kv.Value;
                if (filterData.HasGridPosition && filterData.GridPosition == gridPos)
                    return WorldGenerationRules.Instance.CellRules[kv.Key];
                else
                    totalProb += filterData.Probability;
            }

            // No entries, or weights that are all zero, leave nothing to divide by, so no rule is
            // chosen.
            if (totalProb == 0)
                return null;

            float cumulativeProb = 0;
            double roll = random.NextDouble();
            foreach (KeyValuePair<string, FilterData> kv in CellRules)
            {
                FilterData filter = kv.Value;
                cumulativeProb += filter.Probability/totalProb;
                // One roll is made against the running sum. An entry that passes the roll but is
                // missing from the global table is skipped, and the loop goes on.
                if (roll < cumulativeProb && WorldGenerationRules.Instance.CellRules.ContainsKey(kv.Key))
                    return WorldGenerationRules.Instance.CellRules[kv.Key];
            }
            // Reached when no entry from the hit onward has a match in the global CellRules table.
            return null;
        }
    }

    /// <summary>
    /// Describes the properties of a cell
    /// </summary>
    public class CellRule
    {
        public string Name;
        public Vector2 CavesMinMax;
        public BlockValue PathMaterial;
        public int PathRadius;

        //Hub -> % chance of being spawned
        public Dictionary<string, float> HubRules;
        //Wilderness -> % chance of being spawned
        public Dictionary<string, float> WildernessRules;
        /// <summary>
        /// One generator serves both pickers of this cell rule; each call reseeds it, replacing
        /// whatever seed the other picker left.
        /// </summary>
        private RandomNumberGenerator random;

        /// <summary>
        /// Picks this cell's hub rule for a position. The HubRules values are divided by their sum,
        /// so they act as relative weights: 30 and 10 become 0.75 and 0.25, and a roll of 0.8 lands
        /// on the second. The result comes from the global HubRules table.
        /// </summary>
        public HubRule GetRandomHubRule(Vector2 _pos, int _seed)
        {
            // Reseeded per call from _seed plus the hash of the position's
            // ToCultureInvariantString text, not Vector2i.ToString as in Ruleset.
            if (random == null)
                random = new RandomNumberGenerator(_seed + _pos.ToCultureInvariantString().GetHashCode());
            else
                random.SetSeed(_seed + _pos.ToCultureInvariantString().GetHashCode());

            float totalProb = 0;
            foreach (KeyValuePair<string, float> kv in HubRules)
            {
                totalProb += kv.Value;
            }

            // An empty map or a zero total returns null before any division.
            if (totalProb == 0)
                return null;

            float cumulativeProb = 0;
            double roll = random.NextDouble();
            foreach (KeyValuePair<string, float> kv in HubRules)
            {
                float probability = kv.Value;
                cumulativeProb += probability / totalProb;
                // One roll is made against the running sum. A hit on a name absent from the global
                // HubRules is passed over.
                if (roll < cumulativeProb && WorldGenerationRules.Instance.HubRules.ContainsKey(kv.Key))
                    return WorldGenerationRules.Instance.HubRules[kv.Key];
            }
            return null;
        }

        /// <summary>
        /// Picks a wilderness rule. When the global table holds exactly one rule, it is returned at
        /// once, whatever this cell's own WildernessRules map holds, even if that map is null. The
        /// weighted roll runs only when the global count is not one and the cell's map has entries.
        /// </summary>
        public WildernessRule GetRandomWildernessRule(Vector2 _pos, int _seed)
        {
            if (WorldGenerationRules.Instance.WildernessRules.Count == 1)
            {
                foreach (KeyValuePair<string, WildernessRule> kv in WorldGenerationRules.Instance.WildernessRules)
                {
                    return kv.Value;
                }
            }
            else if (WildernessRules == null || WildernessRules.Count==0)
            {
                return null;
            }


            // From here, the same reseeded weighted roll as in GetRandomHubRule is applied to this
            // cell's WildernessRules weights.
            if (random == null)
                random = new RandomNumberGenerator(_seed + _pos.ToCultureInvariantString().GetHashCode());
            else
                random.SetSeed(_seed + _pos.ToCultureInvariantString().GetHashCode());

            float totalProb = 0;
            foreach (KeyValuePair<string, float> kv in WildernessRules)
            {
                totalProb += kv.Value;
            }

            if (totalProb == 0)
                return null;

            float cumulativeProb = 0;
            double roll = random.NextDouble();
            foreach (KeyValuePair<string, float> kv in WildernessRules)
            {
                float probability = kv.Value;
                cumulativeProb += probability / totalProb;
                if (roll < cumulativeProb && WorldGenerationRules.Instance.WildernessRules.ContainsKey(kv.Key))
                    return WorldGenerationRules.Instance.WildernessRules[kv.Key];
            }
            return null;
        }
    }

    public class StreetGenerationData
    {
        public int Level;
        public int LengthMultiplier;
        public string Axiom;
        public Dictionary<string, string> Rules;
        public string[] AltCommands;
    }

    /// <summary>
    /// Describes the properties of a township/hub (eg. shape, density, types of streets, features)
    /// </summary>
    public class HubRule
    {
        public string Name;
        public Vector2 WidthMinMax;
        public Vector2 HeightMinMax;
        public BlockValue PathMaterial;
        public int PathRadius;
        public string TownshipType = "city";
        public float DowntownZoningPerc = 0.35f;

        public StreetGenerationData StreetGenData;

        public string HubLayoutName;
        /// <summary>
        /// True for any non-null, non-empty layout name. The name is not checked against
        /// WorldGenerationRules.HubLayouts here.
        /// </summary>
        public bool HasHubLayout
        {
            get { return HubLayoutName != null && HubLayoutName.Length > 0; }
        }

        //Prefab -> % chance of being spawned
        public Dictionary<string, FilterData> PrefabSpawnRules;
        private RandomNumberGenerator random;
        
        /// <summary>
        /// Same weighted roll as CellRule.GetRandomHubRule, reading only each FilterData's
        /// Probability; its grid-position fields are ignored. The chosen name must exist in the
        /// global PrefabSpawnRules table to be returned.
        /// </summary>
        public PrefabSpawnRule GetRandomPrefabSpawnRule(Vector2 _pos, int _seed)
        {
            if (random == null)
                random = new RandomNumberGenerator(_seed + _pos.ToCultureInvariantString().GetHashCode());
            else
                random.SetSeed(_seed + _pos.ToCultureInvariantString().GetHashCode());

            float totalProb = 0;
            foreach (KeyValuePair<string, FilterData> kv in PrefabSpawnRules)
            {
                totalProb += kv.Value.Probability;
            }

            if (totalProb == 0)
                return null;

            float cumulativeProb = 0;
            double roll = random.NextDouble();
            foreach (KeyValuePair<string, FilterData> kv in PrefabSpawnRules)
            {
                float probability = kv.Value.Probability;
                cumulativeProb += probability / totalProb;
                if (roll < cumulativeProb && WorldGenerationRules.Instance.PrefabSpawnRules.ContainsKey(kv.Key))
                    return WorldGenerationRules.Instance.PrefabSpawnRules[kv.Key];
            }
            return null;
        }

    }

    /// <summary>
    /// Descirbes the properties of the wilderness (eg. density of spawns, types of spawns, etc)
    /// </summary>
    public class WildernessRule
    {
        public string Name;
        public Vector2 SpawnMinMax;
        public BlockValue PathMaterial;
        public int PathRadius;

        //Prefab -> % chance of being spawned
        public Dictionary<string, FilterData> PrefabSpawnRules;
        private RandomNumberGenerator random;

        /// <summary>
        /// Identical pick to HubRule.GetRandomPrefabSpawnRule, applied to this wilderness rule's
        /// own entries.
        /// </summary>
        public PrefabSpawnRule GetRandomPrefabSpawnRule(Vector2 _pos, int _seed)
        {
            if (random == null)
                random = new RandomNumberGenerator(_seed + _pos.ToCultureInvariantString().GetHashCode());
            else
                random.SetSeed(_seed + _pos.ToCultureInvariantString().GetHashCode());

            float totalProb = 0;
            foreach(KeyValuePair<string, FilterData> kv in PrefabSpawnRules)
            {
                totalProb += kv.Value.Probability;
            }

            if (totalProb == 0)
                return null;

            float cumulativeProb = 0;
            double roll = random.NextDouble();
            foreach(KeyValuePair<string, FilterData> kv in PrefabSpawnRules)
            {
                float probability = kv.Value.Probability;
                cumulativeProb += probability / totalProb;
                if(roll<cumulativeProb && WorldGenerationRules.Instance.PrefabSpawnRules.ContainsKey(kv.Key))
                    return WorldGenerationRules.Instance.PrefabSpawnRules[kv.Key];
            }
            return null;
        }
    }

    /// <summary>
    /// Describes a prefab or group of prefabs
    /// </summary>
    public class PrefabSpawnRule
    {
        public string Name;
        public List<PrefabInfo> prefabs;
        /// <summary>
        /// Generator for GetRandomPrefab, reseeded on each call from seed and position.
        /// </summary>
        private RandomNumberGenerator random;

        /// <summary>
        /// Resets each member's count through PrefabInfo.ResetCounters. That call descends into
        /// nested filtered lists and leaves the counts of names containing "trader" untouched.
        /// </summary>
        public void ResetPrefabCounters()
        {
            for (int i = 0; i < prefabs.Count; i++)
            {
                prefabs[i].ResetCounters();
            }
        }

        /// <summary>
        /// Gathers, from every member, the prefabs that pass PrefabInfo.GetPrefabsContaining. An
        /// empty _containsThis accepts every name, and a default lotSize skips the footprint test.
        /// </summary>
        public List<PrefabInfo> GetPrefabsContaining(string _containsThis = "", string township = "", string lotType = "", 
            string biomeName = "", Vector2 _pos = default(Vector2), Vector2 lotSize = default(Vector2), int maxHeight = 255, List<Lot> lots = null)
        {
            List<PrefabInfo> retVal = new List<PrefabInfo>();
            foreach (PrefabInfo pf in prefabs)
            {
                retVal.AddRange(pf.GetPrefabsContaining(_containsThis, township, lotType, biomeName, lotSize, maxHeight, lots, _pos));
            }
            return retVal;
        }

        /// <summary>
        /// Chooses one concrete prefab for a lot or spot. Candidates come from each member's
        /// GetPrefabs, which yields only single-prefab entries, because a filtered entry adds its
        /// members instead of itself. If none pass, counters are reset and the gathering runs once
        /// more.
        /// </summary>
        public PrefabInfo GetRandomPrefab(Vector2 _pos, int _seed, string township = "", string lotType = "", string biomeName = "", Vector2 lotSize = default(Vector2), int maxHeight = 255, List<Lot> lots = null)
        {

            if (random == null)
                random = new RandomNumberGenerator(_seed + _pos.ToCultureInvariantString().GetHashCode());
            else
                random.SetSeed(_seed + _pos.ToCultureInvariantString().GetHashCode());

            int totalProb = 0;
            List<PrefabInfo> validPrefabs = new List<PrefabInfo>();
            foreach(PrefabInfo pf in prefabs)
            {
                validPrefabs.AddRange(pf.GetPrefabs(township, lotType, biomeName, lotSize, maxHeight, lots, _pos));
            }

            // A reset clears spawn counts, except for trader names, so prefabs stopped only by
            // reaching MaxCount become eligible again. The second pass is not checked for
            // emptiness; an empty list leaves the final loop with nothing to return.
            if (validPrefabs.Count==0)
            {
                ResetPrefabCounters();
                foreach(PrefabInfo pf in prefabs)
                {
                    validPrefabs.AddRange(pf.GetPrefabs(township, lotType, biomeName, lotSize, maxHeight, lots, _pos));
                }
            }

            // Weights are Prob times 100, truncated: Prob 0.257 counts as 25. Any Prob under 0.01
            // counts as 0 and can win only by carrying a trader name.
            foreach (PrefabInfo pf in validPrefabs)
            {
                totalProb += (int)(pf.Prob * 100);
            }

            int roll = random.NextInt(0, totalProb);
            foreach (PrefabInfo pf in validPrefabs)
            {
                int prefabProb = (int)(pf.Prob * 100);
                // One roll below totalProb is used up weight by weight, so an entry is accepted in
                // prefabProb out of totalProb cases. With Prob 0.25 (25) after entries weighing 50
                // in a total of 100, the rolls 50..74 accept it. Names containing "trader" are
                // always accepted, and with no weight at all the result is null.
                roll -= prefabProb;
                if (roll >= 0 && !pf.Name.Contains("trader"))
                    continue;

                return pf;
            }

            return null;
        }


    }

    /// <summary>
    /// Holds information about prefabs
    /// </summary>
    public struct PrefabGroup
    {
        // Holds information about a lot within a gorup of prefabs
        public class LotData
        {
            public string Name;
            public UnityEngine.Rect Area;
            public int RotationToRoad;
        }

        // Holds information about a path within a gorup of prefabs
        public class PathData
        {
            public UnityEngine.Vector2 PointA;
            public UnityEngine.Vector2 PointB;
            public float Radius;
            public string Material;
        }

        public LotData[] Lots;
        public PathData[] Paths;
        public UnityEngine.Rect Area;
    }

    /// <summary>
    /// One entry in a prefab list. With FilteredList unset, it names a single prefab loaded through
    /// GenerationRules.Instance.PrefabDecorator and tracks how often that prefab has spawned. With
    /// FilteredList set, its Name is a key into WorldGenerationRules.PrefabSpawnRules, and its
    /// queries go to that rule's members.
    /// </summary>
    public class PrefabInfo
    {
        public string Name;
        public float Prob;
        /// <summary>
        /// Minimum spacing from an already placed lot that holds the same prefab, or any trader
        /// when this name contains "trader". It is compared squared, so 600 means 360000.
        /// </summary>
        public int MinRepeatDistance = 600;
        private int spawnedCount;
        /// <summary>
        /// A filtered list keeps no count of its own: it reads 0 and ignores writes, so only
        /// single-prefab entries build up spawn counts.
        /// </summary>
        public int SpawnedCount
        {
            get
            {
                if (this.FilteredList)
                    return 0;
                else
                    return spawnedCount;
            }
            set
            {
                if (!this.FilteredList)
                    spawnedCount = value;
            }
        }

        public bool FilteredList;
        public bool IsPrefabGroup;
        public string Biome;
        public int MinCount;
        public int MaxCount;

        /// <summary>
        /// A filtered entry zeroes its backing field and recurses into the members of the
        /// PrefabSpawnRule with the same name. A single entry is zeroed unless its name contains
        /// "trader", so trader counts survive every reset.
        /// </summary>
        public void ResetCounters()
        {
            if (this.FilteredList)
            {
                spawnedCount = 0;
                for(int i=0; i< WorldGenerationRules.Instance.PrefabSpawnRules[this.Name].prefabs.Count; i++)
                {
                    WorldGenerationRules.Instance.PrefabSpawnRules[this.Name].prefabs[i].ResetCounters();
                }
            }
            else
            {
                if (!this.Name.Contains("trader"))
                    spawnedCount = 0;
            }
        }

        private RandomNumberGenerator random;
        /// <summary>
        /// Holds the prefab loaded by the latest GetPrefabs or GetPrefabsContaining call; each call
        /// clears it first.
        /// </summary>
        private Prefab prefab;

        /// <summary>
        /// Unlike GetPrefabs, the filtered branch forwards to every member without checking
        /// MaxCount or spawn counts, and returns the results unsorted. A single entry must also
        /// contain _containsThis in its name; an empty string matches every name.
        /// </summary>
        public List<PrefabInfo> GetPrefabsContaining(string _containsThis, string _township, string _lotType,
            string _biomeName, Vector2 _lotSize, int _maxHeight, List<Lot> _lots = null, Vector2 _pos = default(Vector2))
        {
            List<PrefabInfo> foundPrefabs = new List<PrefabInfo>();
            prefab = null;
            if (this.FilteredList)
            {
                for (int i = 0; i < WorldGenerationRules.Instance.PrefabSpawnRules[this.Name].prefabs.Count; i++)
                {
                    foundPrefabs.AddRange(WorldGenerationRules.Instance.PrefabSpawnRules[this.Name].prefabs[i].GetPrefabsContaining(_containsThis, _township, _lotType, _biomeName, _lotSize, _maxHeight, _lots, _pos));
                }

                return foundPrefabs;
            }
            else
            {
                // A single entry that has spawned MaxCount times or more is excluded before its
                // prefab is loaded.
                if (this.SpawnedCount >= this.MaxCount)
                    return foundPrefabs;
                prefab = GenerationRules.Instance.PrefabDecorator.GetPrefab(this.Name, false, false, true);
                if (prefab == null)
                    return foundPrefabs;
                // Each of these three filters is skipped when the caller passes null or an empty
                // string, or when the prefab's list is empty or contains "any". Otherwise the
                // lowered input must equal one list entry exactly.
                if (_township != null && _township != string.Empty && _township != "" &&
                    prefab.GetAllowedTownships().Length > 0 && !prefab.GetAllowedTownships().Contains("any") &&
                    !prefab.GetAllowedTownships().Contains(_township.ToLower()))
                    return foundPrefabs;
                if (_lotType != null && _lotType != string.Empty && _lotType != "" &&
                    prefab.GetAllowedZones().Length > 0 && !prefab.GetAllowedZones().Contains("any") &&
                    !prefab.GetAllowedZones().Contains(_lotType.ToLower()))
                    return foundPrefabs;
                if (_biomeName != null && _biomeName != string.Empty && _biomeName != "" &&
                    prefab.GetAllowedBiomes().Length > 0 && !prefab.GetAllowedBiomes().Contains("any") &&
                    !prefab.GetAllowedBiomes().Contains(_biomeName.ToLower()))
                    return foundPrefabs;
                // The footprint's x and z must each fit within both lot sides, which means fitting
                // the shorter side: a 20 by 30 lot rejects a prefab 25 wide even though 25 fits
                // along the 30 side. A lotSize of (0,0) skips the test.
                if(_lotSize!= default(Vector2))
                {
                    if(prefab.size.x > _lotSize.x || prefab.size.x > _lotSize.y || prefab.size.z > _lotSize.x || prefab.size.z > _lotSize.y)
                        return foundPrefabs;
                }
                // Prefabs taller than _maxHeight are rejected; callers pass 255 by default.
                if (prefab.size.y > _maxHeight)
                    return foundPrefabs;
                // The repeat-spacing check runs only when there is a lot list and a position other
                // than (0,0). Lots with no placed prefab or no named location are passed over.
                if (_lots != null)
                {
                    if(_pos != default(Vector2))
                    {
                        for(int i =0; i < _lots.Count; i++)
                        {
                            if(_lots[i] != null)
                            {
                                if (_lots[i].PrefabInstance != null)
                                {
                                    if (_lots[i].PrefabInstance.location.Name != null)
                                    {
                                        string lotPrefabName = _lots[i].PrefabInstance.location.Name.ToLower();
                                        // The lot's lowered prefab name is compared with Name as
                                        // stored. Any two trader names count as the same prefab,
                                        // so traders keep MinRepeatDistance from one another.
                                        if (lotPrefabName.Equals(this.Name) || (this.Name.Contains("trader") && lotPrefabName.Contains("trader")))
                                        {
                                            // If XUtils.DistanceSqr yields 250000, a spacing of
                                            // 500, against the default limit of 360000, this
                                            // prefab is rejected.
                                            if (XUtils.DistanceSqr(_pos, _lots[i].WorldSpawnCenter) < this.MinRepeatDistance * this.MinRepeatDistance)
                                                return foundPrefabs;
                                        }
                                    }
                                }
                                
                            }
                        }
                    }
                    
                }
                // An empty _containsThis adds every entry that reached this point.
                if (_containsThis == "" || this.Name.Contains(_containsThis))
                    foundPrefabs.Add(this);
            }
            return foundPrefabs;
        }

        /// <summary>
        /// Lists the concrete prefabs this entry can supply under the township, zone, biome, size,
        /// height and spacing filters. A single prefab that passes returns only itself; with
        /// FilteredList set, the result is the members of its named spawn rule.
        /// </summary>
        public List<PrefabInfo> GetPrefabs(string _township, string _lotType, string _biomeName, 
            Vector2 _lotSize, int _maxHeight, List<Lot> _lots = null, Vector2 _pos = default(Vector2))
        {
            List<PrefabInfo> foundPrefabs = new List<PrefabInfo>();
            prefab = null;
            
            // For a filtered entry, SpawnedCount reads 0, so this check stops it only when its
            // MaxCount is 0 or less, which is also the value of an unassigned int field.
            if (this.SpawnedCount >= this.MaxCount)
                return foundPrefabs;
            // The filtered branch indexes WorldGenerationRules.PrefabSpawnRules by Name directly,
            // so that key must be present; GetRandomPrefab tests for it beforehand.
            if (this.FilteredList)
            {
                for (int i=0; i< WorldGenerationRules.Instance.PrefabSpawnRules[this.Name].prefabs.Count; i++)
                {
                    
                    // && binds tighter than ||. A member is forwarded when it has never spawned,
                    // or when the township is "wilderness" or empty and the member is still below
                    // its MaxCount. Inside a named township, a member that has already spawned is
                    // skipped even if MaxCount allows more; a null township behaves like a named
                    // one here.
                    if((_township=="wilderness" || _township == "" || _township == string.Empty) && WorldGenerationRules.Instance.PrefabSpawnRules[this.Name].prefabs[i].SpawnedCount < WorldGenerationRules.Instance.PrefabSpawnRules[this.Name].prefabs[i].MaxCount ||
                        WorldGenerationRules.Instance.PrefabSpawnRules[this.Name].prefabs[i].SpawnedCount==0)
                        foundPrefabs.AddRange(WorldGenerationRules.Instance.PrefabSpawnRules[this.Name].prefabs[i].GetPrefabs(_township, _lotType, _biomeName, _lotSize, _maxHeight, _lots, _pos));
                }

                // OrderBy is stable, and the later OrderByDescending becomes the primary key. The
                // list is therefore sorted by MinCount from high to low, with ties ordered by
                // fewest spawns: (MinCount 2, spawned 3), (1, 0), (1, 4).
                return foundPrefabs.OrderBy(x => x.SpawnedCount).OrderByDescending(x => x.MinCount).ToList();
            }
            else
            {
                // A name for which the decorator returns null drops this entry.
                prefab = GenerationRules.Instance.PrefabDecorator.GetPrefab(this.Name, false, false, true); 
                if (prefab == null)
                    return foundPrefabs;
                // These are the same township, zone, biome, footprint, height and repeat-spacing
                // filters as in GetPrefabsContaining; a change to one should be made in both.
                if (_township != null && _township != string.Empty && _township != "" && 
                    prefab.GetAllowedTownships().Length > 0 && !prefab.GetAllowedTownships().Contains("any") &&
                    !prefab.GetAllowedTownships().Contains(_township.ToLower()))
                    return foundPrefabs;
                if (_lotType != null && _lotType != string.Empty && _lotType != "" &&
                    prefab.GetAllowedZones().Length > 0 && !prefab.GetAllowedZones().Contains("any") &&
                    !prefab.GetAllowedZones().Contains(_lotType.ToLower()))
                    return foundPrefabs;
                if (_biomeName != null && _biomeName != string.Empty && _biomeName != "" &&
                    prefab.GetAllowedBiomes().Length > 0 && !prefab.GetAllowedBiomes().Contains("any") &&
                    !prefab.GetAllowedBiomes().Contains(_biomeName.ToLower()))
                    return foundPrefabs;
                if (_lotSize != default(Vector2))
                {
                    if (prefab.size.x > _lotSize.x || prefab.size.x > _lotSize.y || prefab.size.z > _lotSize.x || prefab.size.z > _lotSize.y)
                        return foundPrefabs;
                }
                if (prefab.size.y > _maxHeight)
                    return foundPrefabs;
                if (_lots != null)
                {
                    if (_pos != default(Vector2))
                    {
                        for (int i = 0; i < _lots.Count; i++)
                        {
                            if (_lots[i] != null)
                            {
                                if (_lots[i].PrefabInstance != null)
                                {
                                    if (_lots[i].PrefabInstance.location.Name != null)
                                    {
                                        string lotPrefabName = _lots[i].PrefabInstance.location.Name.ToLower();
                                        if (lotPrefabName.Equals(this.Name) || (this.Name.Contains("trader") && lotPrefabName.Contains("trader")))
                                        {
                                            if (XUtils.DistanceSqr(_pos, _lots[i].WorldSpawnCenter) < this.MinRepeatDistance * this.MinRepeatDistance)
                                                return foundPrefabs;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Passing every filter yields a one-element list holding this entry, so the
                // results never contain a filtered entry.
                foundPrefabs.Add(this);
            }
            return foundPrefabs;
        }

        /// <summary>
        /// A single entry returns itself without running any filter. A filtered entry picks among
        /// the members that GetPrefabs allows, so the result is a single-prefab entry or null.
        /// </summary>
        public PrefabInfo GetRandomPrefab(Vector2 pos, int seed, string township ="", string lotType = "", string biomeName = "",
            Vector2 lotSize = default(Vector2), int _maxHeight = 255, List<Lot> lots = null)
        {
            if (!this.FilteredList) {
                return this;
            }
            // This check comes before GetPrefabs, which indexes the table by Name.
            if (!WorldGenerationRules.Instance.PrefabSpawnRules.ContainsKey(this.Name))
                return null;

            PrefabInfo retVal = getRandomPrefabFromList(GetPrefabs(township, lotType, biomeName, lotSize, _maxHeight, lots, pos), pos, seed, township, lotType, biomeName, lotSize, _maxHeight, lots);
            if (retVal != null)
                return retVal;

            return null;
        }

        /// <summary>
        /// Weighted pick used by filtered entries. Traders are moved to the front after the total
        /// is taken, and a trader name is accepted whatever the roll, so if any valid trader
        /// exists, the first trader in the list is the answer. Otherwise the pick follows the
        /// weights in GetPrefabs order.
        /// </summary>
        private PrefabInfo getRandomPrefabFromList(List<PrefabInfo> validPrefabs, Vector2 pos, int seed,
            string township, string lotType, string biomeName, Vector2 lotSize, int maxHeight, List<Lot> lots = null)
        {
            if (this.random == null)
                this.random = new RandomNumberGenerator(seed + pos.ToCultureInvariantString().GetHashCode());
            else
                this.random.SetSeed(seed + pos.ToCultureInvariantString().GetHashCode());
            int totalProb = 0;
            PrefabInfo retVal = null;
            foreach (PrefabInfo pf in validPrefabs)
            {
                totalProb += (int)(pf.Prob * 100);
            }
            // OrderBy is stable, so non-trader entries keep their MinCount-then-spawn order behind
            // the traders.
            validPrefabs = validPrefabs.OrderBy(x => x.Name.Contains("trader") ? 0 : 1).ToList();
            int roll = this.random.NextInt(0, totalProb);
            foreach (PrefabInfo pf in validPrefabs)
            {
                int prefabProb = (int)(pf.Prob * 100);
                // Same acceptance test as PrefabSpawnRule.GetRandomPrefab: one roll below the
                // total weight, used up weight by weight.
                roll -= prefabProb;
                if (roll >= 0 && !pf.Name.Contains("trader"))
                    continue;

                // Each candidate here is a single-prefab entry, whose GetRandomPrefab returns
                // itself, so retVal is pf. An empty list leaves retVal null.
                retVal = pf.GetRandomPrefab(pos, seed, township, lotType, biomeName, lotSize, maxHeight, lots);
                break;
                
            }
            return retVal;
        }
    }

    public class BiomeSpawnRule
    {
        public string Name;
        public List<Vector2> BiomeGenRanges;
        public List<Vector2> DistanceFromCenterRanges;
        public List<Vector2> TerrainGenRanges;

        public float probability;
    }

    /// <summary>
    /// Blueprint of the township (where to place each lot, roads, etc.)
    /// </summary>
    public class HubLayout
    {
        public struct LotInfo
        {
            public string Name;
            public Vector2 Position;
            public Vector2 Size;
            public int RotationFromNorth;
            public string PrefabName;
            public string Zoning;
            public string Condition;
            public string Age;
        }

        public struct StreetInfo
        {
            public string Name;
            public Vector2 StartPoint;
            public Vector2 EndPoint;
            public BlockValue PathMaterial;
            public int PathRadius;
        }

        public string Name;
        public string TownshipType;
        public List<StreetInfo> Streets;
        public List<LotInfo> Lots;
    }

    /// <summary>
    /// Builds a private list of prefab definitions from the XML files directly inside the game's
    /// Data/Prefabs folder. It keeps those with at least one allowed zone and none of NavOnly,
    /// BiomeOnly or DevOnly.
    /// </summary>
    public class PrefabLoader
    {
        private List<Prefab> AllPrefabs = new List<Prefab>();
        public PrefabLoader()
        {
            // The extension test compares GetExtension's result exactly with ".xml", so a file
            // ending in ".XML" is left out, and subfolders are not searched.
            System.Collections.Generic.List<string> ext = (new List<string>() { ".xml" });
            string startPath = global::Utils.GetGameDir("Data/Prefabs");
            System.Collections.Generic.List<string> files = System.IO.Directory.GetFiles(startPath, "*.*", System.IO.SearchOption.TopDirectoryOnly).Where(s => ext.Contains(System.IO.Path.GetExtension(s))).ToList<string>();
            for (int j = 0; j < files.Count; j++)
            {
                string fileName = System.IO.Path.GetFileName(files[j]);
                // The prefab name is everything before the first dot, so "a.b.xml" loads as "a".
                string pname = fileName.Remove(fileName.IndexOf('.'));
                Prefab pf = new Prefab();
                pf.Load(pname, false, false, true);
                
                // A prefab that lists no zones is dropped as well, because the first test needs at
                // least one. Zone names here are matched exactly as written, with capitals.
                if(pf.GetAllowedZones().Length > 0 && !pf.GetAllowedZones().Contains("NavOnly") && !pf.GetAllowedZones().Contains("BiomeOnly") && !pf.GetAllowedZones().Contains("DevOnly"))
                {
                    AllPrefabs.Add(pf);
                }

            }
        }
    }
}
