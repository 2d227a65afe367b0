/*
 * Reads a world-generation XML document into one shared WorldGenerationRules object. Load creates
 * that object and publishes it through WorldGenerationRules.Instance before reading anything. It
 * then walks the root's children and hands each known section to a loader that fills one keyed
 * collection: rulesets, cell, hub, wilderness, prefab and biome spawn rules, hub layouts, and
 * terrain and biome noise generators. Rules refer to one another only by name strings, so sections
 * may come in any order. Inside a generator, parseModule resolves module references against
 * modules already parsed, so a module must come after every module it names; Cleanup drops the
 * shared instance.
 */
using LibNoise;
using LibNoise.Modifiers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using static WorldGenerationEngine.SocketUtils;
using LibNoiseModuleTypes = BaseLibNoiseModuleNode.LibNoiseModuleTypes;
using UnityEngine;

namespace WorldGenerationEngine.Input
{
    /// <summary>
    /// Keeps no state of its own. Every loader writes into the WorldGenerationRules passed to it,
    /// and the only shared state is the static WorldGenerationRules.Instance, which Load sets and
    /// Cleanup clears.
    /// </summary>
    public static class RulesFromXml
    {
        /// <summary>
        /// Only clears the published reference. Code that still holds the old rules object keeps
        /// it, and the next Load publishes a fresh one.
        /// </summary>
        public static void Cleanup()
        {
            WorldGenerationRules.Instance = null;
        }

        /// <summary>
        /// Parses the whole file in one pass and yields no values. Because it is an iterator, none
        /// of this body runs until the caller first advances the enumerator. That includes the
        /// Instance assignment and the exception below, so nothing is loaded and nothing is thrown
        /// by the call itself.
        /// </summary>
        public static IEnumerator Load(XmlFile _file)
        {
            XmlElement root = _file.XmlDoc.DocumentElement;

            WorldGenerationRules rules = new WorldGenerationRules();
            // The new rules are published before the root is checked. If the exception below is
            // thrown, Instance is left holding this empty object rather than any previously loaded
            // rules.
            WorldGenerationRules.Instance = rules;

            // Only a root with no child nodes at all is rejected. A root whose children are all
            // comments or unknown elements passes and leaves every collection as the
            // WorldGenerationRules constructor made it.
            if (root.ChildNodes.Count == 0)
            {
                throw new Exception("No element <rwgmixer> found!");
            }
            // Each element child is compared against every section name in turn. Names are exact
            // and case-sensitive, and unknown names are ignored. A section that appears twice is
            // loaded twice, and the later entries replace earlier ones of the same name in the
            // keyed collections.
            foreach (XmlNode childNode in root.ChildNodes)
            {
                if (childNode.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                // Only the ruleset attribute of the world element is read, and it is kept as the
                // RulesetName string. Nothing here checks that a ruleset of that name is loaded,
                // so a typo surfaces only where the name is looked up.
                if (childNode.NodeType == XmlNodeType.Element && childNode.Name.Equals("world"))
                {
                    XmlElement line = (XmlElement)childNode;
                    if (line.HasAttribute("ruleset"))
                    {
                        rules.RulesetName = line.GetAttribute("ruleset");
                    }
                }
                if (childNode.NodeType == XmlNodeType.Element && childNode.Name.Equals("rulesets"))
                {
                    RulesFromXml.loadRulesets(rules, (XmlElement)childNode);
                }
                if (childNode.NodeType == XmlNodeType.Element && childNode.Name.Equals("cell_rules"))
                {
                    RulesFromXml.loadCellRules(rules, (XmlElement)childNode);
                }
                if (childNode.NodeType == XmlNodeType.Element && childNode.Name.Equals("hub_rules"))
                {
                    RulesFromXml.loadHubRules(rules, (XmlElement)childNode);
                }
                if (childNode.NodeType == XmlNodeType.Element && childNode.Name.Equals("wilderness_rules"))
                {
                    RulesFromXml.loadWildernessRules(rules, (XmlElement)childNode);
                }
                if (childNode.NodeType == XmlNodeType.Element && childNode.Name.Equals("prefab_rules"))
                {
                    RulesFromXml.loadPrefabRules(rules, (XmlElement)childNode);
                }
                if (childNode.NodeType == XmlNodeType.Element && childNode.Name.Equals("biome_spawn_rules"))
                {
                    RulesFromXml.loadBiomeSpawnRules(rules, (XmlElement)childNode);
                }
                if (childNode.NodeType == XmlNodeType.Element && childNode.Name.Equals("hub_layouts"))
                {
                    RulesFromXml.loadHubLayouts(rules, (XmlElement)childNode);
                }
                if (childNode.NodeType == XmlNodeType.Element && childNode.Name.Equals("terrain_generators"))
                {
                    RulesFromXml.loadTerrainGenerators(rules, (XmlElement)childNode);
                }
                if (childNode.NodeType == XmlNodeType.Element && childNode.Name.Equals("biome_generators"))
                {
                    RulesFromXml.loadBiomeGenerators(rules, (XmlElement)childNode);
                }
            }
            // The single yield break ends the iteration, so the caller sees no intermediate steps.
            // All parsing has finished by the time the first MoveNext returns false.
            yield break;
        }

        /// <summary>
        /// Builds one Ruleset per element child, whatever the child's tag, and copies its name and
        /// its two generator names as plain strings. Its cell_rule children are collected into
        /// CellRules, keyed by rule name. The ruleset is stored under its Name, so a later ruleset
        /// with the same name replaces an earlier one. Within one ruleset, the first cell_rule of a
        /// given name wins.
        /// </summary>
        private static void loadRulesets(WorldGenerationRules _rules, XmlElement _root)
        {
            foreach (XmlNode childNode in _root.ChildNodes)
            {
                if (childNode.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                XmlElement line = (XmlElement)childNode;
                Ruleset ruleset = new Ruleset();
                if (line.HasAttribute("name"))
                {
                    ruleset.Name = line.GetAttribute("name");
                }
                // The terrain and biome generator names are stored as given and not checked
                // against the generator sections, which may be loaded before or after this one.
                if (line.HasAttribute("terrain_generator"))
                {
                    ruleset.TerrainGenerator = line.GetAttribute("terrain_generator");
                }
                if (line.HasAttribute("biome_generator"))
                {
                    ruleset.BiomeGenerator = line.GetAttribute("biome_generator");
                }
                // A fresh dictionary is made for each ruleset. A ruleset without cell_rule
                // children ends up with an empty map rather than null.
                ruleset.CellRules = new Dictionary<string, FilterData>();
                foreach (XmlNode innerNode in line.ChildNodes)
                {
                    if (innerNode.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }
                    XmlElement ics = (XmlElement)innerNode;
                    // Child elements with any other tag are passed over without a message.
                    if (innerNode.Name.Equals("cell_rule"))
                    {
                        // Probability is not preset here. Without a parsable prob attribute, the
                        // entry keeps whatever probability a new FilterData starts with, and an
                        // unparsable prob is ignored rather than reported.
                        FilterData filterData = new FilterData();
                        string cellRuleName = string.Empty;
                        if (ics.HasAttribute("name"))
                        {
                            cellRuleName = ics.GetAttribute("name");
                        }
                        if (ics.HasAttribute("prob"))
                        {
                            float prob = 0f;
                            if (StringParsers.TryParseFloat(ics.GetAttribute("prob"), out prob, 0, -1, NumberStyles.Any))
                            {
                                filterData.Probability = prob;
                            }
                        }
                        // A grid position is taken only when the attribute contains a comma and no
                        // period. For example, '2,3' is accepted, while '2.5,3' is ignored and the
                        // rule stays unpositioned. A positioned rule whose probability is exactly
                        // 1 is stored with probability 0: prob='1' with position='2,3' ends up as
                        // 0, whereas prob='0.5' stays 0.5.
                        if (ics.HasAttribute("position") && ics.GetAttribute("position").Contains(",") && !ics.GetAttribute("position").Contains("."))
                        {
                            filterData.HasGridPosition = true;
                            filterData.GridPosition = StringParsers.ParseVector2(ics.GetAttribute("position"));
                            if (filterData.Probability == 1f)
                            {
                                filterData.Probability = 0f;
                            }
                        }
                        // Rules without a name are dropped. The ContainsKey check keeps the first
                        // cell_rule of a name, so a later duplicate inside the same ruleset is
                        // skipped rather than overwriting it.
                        if (cellRuleName != string.Empty && !ruleset.CellRules.ContainsKey(cellRuleName))
                        {
                            ruleset.CellRules[cellRuleName] = filterData;
                        }
                    }
                }
                // Keyed by Name as parsed. If the element had no name attribute, the key is
                // whatever a new Ruleset holds in Name.
                _rules.Rulesets[ruleset.Name] = ruleset;
            }
        }

        /// <summary>
        /// Builds one CellRule per element child. Its cave_count and path_radius children set
        /// fields, and each hub_rule or wilderness_rule child adds a name-to-probability entry to
        /// the matching map. As in loadRulesets, the first entry of a name inside one cell rule
        /// wins, while a later cell rule with the same Name replaces the earlier one in
        /// _rules.CellRules.
        /// </summary>
        private static void loadCellRules(WorldGenerationRules _rules, XmlElement _root)
        {
            foreach (XmlNode childNode in _root.ChildNodes)
            {
                if (childNode.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                XmlElement line = (XmlElement)childNode;
                CellRule cellRule = new CellRule();
                if (line.HasAttribute("name"))
                {
                    cellRule.Name = line.GetAttribute("name");
                }
                // Both maps are created empty for every cell rule, so a rule with no hub or
                // wilderness children still has non-null maps.
                cellRule.HubRules = new Dictionary<string, float>();
                cellRule.WildernessRules = new Dictionary<string, float>();
                foreach (XmlNode innerNode in childNode.ChildNodes)
                {
                    if (innerNode.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }
                    XmlElement ics = (XmlElement)innerNode;
                    string cellRuleName = string.Empty;
                    // Reset for every child element. A hub_rule or wilderness_rule without a
                    // parsable prob therefore gets probability 1, not the value left by the
                    // previous child.
                    float probability = 1f;
                    // CavesMinMax comes straight from ParseVector2 with no check that the first
                    // value is the smaller. An element without a value attribute leaves the
                    // CellRule default.
                    if (ics.Name.Equals("cave_count") && ics.HasAttribute("value"))
                    {
                        cellRule.CavesMinMax = StringParsers.ParseVector2(ics.GetAttribute("value"));
                    }
                    if (ics.Name.Equals("path_radius") && ics.HasAttribute("value"))
                    {
                        // The value seeded from PathRadius is always overwritten by TryParse,
                        // which outputs 0 on failure, so it is the if that keeps the old value.
                        // For example, value='3' gives 3, while value='3.5' or 'wide' leaves the
                        // previous radius.
                        int pathRadius = cellRule.PathRadius;
                        if (int.TryParse(ics.GetAttribute("value"), out pathRadius))
                        {
                            cellRule.PathRadius = pathRadius;
                        }
                    }
                    // hub_rule and wilderness_rule share the name and probability locals. For
                    // example, hub_rule name='a' adds a→1; a later hub_rule name='a' prob='0.2' in
                    // the same cell rule is skipped; and an entry without a name adds nothing.
                    if (ics.Name.Equals("hub_rule"))
                    {
                        if (ics.HasAttribute("name"))
                        {
                            cellRuleName = ics.GetAttribute("name");
                        }
                        if (ics.HasAttribute("prob"))
                        {
                            float prob = 0f;
                            if (StringParsers.TryParseFloat(ics.GetAttribute("prob"), out prob, 0, -1, NumberStyles.Any))
                            {
                                probability = prob;
                            }
                        }
                        if (cellRuleName != string.Empty && !cellRule.HubRules.ContainsKey(cellRuleName))
                        {
                            cellRule.HubRules[cellRuleName] = probability;
                        }
                    }
                    // Same handling as hub_rule, but into WildernessRules. A name may appear in
                    // both maps without conflict, because each map checks only its own keys.
                    if (ics.Name.Equals("wilderness_rule"))
                    {
                        if (ics.HasAttribute("name"))
                        {
                            cellRuleName = ics.GetAttribute("name");
                        }
                        if (ics.HasAttribute("prob"))
                        {
                            float prob = 0f;
                            if (StringParsers.TryParseFloat(ics.GetAttribute("prob"), out prob, 0, -1, NumberStyles.Any))
                            {
                                probability = prob;
                            }
                        }
                        if (cellRuleName != string.Empty && !cellRule.WildernessRules.ContainsKey(cellRuleName))
                        {
                            cellRule.WildernessRules[cellRuleName] = probability;
                        }
                    }
                }
                // Stored under Name, replacing any earlier cell rule of the same name.
                _rules.CellRules[cellRule.Name] = cellRule;
            }
        }

        /// <summary>
        /// Builds one HubRule per element child, setting defaults first: an empty prefab rule map,
        /// a downtown zoning share of 0.35 and a new StreetGenerationData. Each recognized child
        /// then overrides one field. street_gen children fill the street data through
        /// parseStreetGenData. When none of them supplied a rule, the RoadCreator.rules set is used
        /// instead.
        /// </summary>
        private static void loadHubRules(WorldGenerationRules _rules, XmlElement _root)
        {
            foreach (XmlNode childNode in _root.ChildNodes)
            {
                if (childNode.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                XmlElement line = (XmlElement)childNode;
                HubRule hubRule = new HubRule();
                if (line.HasAttribute("name"))
                {
                    hubRule.Name = line.GetAttribute("name");
                }
                hubRule.PrefabSpawnRules = new Dictionary<string, FilterData>();
                hubRule.DowntownZoningPerc = 0.35f;
                hubRule.StreetGenData = new StreetGenerationData();
                // Shared across all street_gen children of this hub rule. Only parseStreetGenData
                // sets it, and only when it adds a rule; it is never cleared. So once one
                // street_gen has added a rule, a later street_gen without rules leaves Rules empty
                // and no fallback is applied.
                bool _rulesFound = false;
                foreach (XmlNode innerNode in line.ChildNodes)
                {
                    if (innerNode.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }
                    XmlElement ics = (XmlElement)innerNode;
                    if (ics.Name.Equals("downtown_zone_size_perc") && ics.HasAttribute("value"))
                    {
                        // Uses ParseFloat rather than a Try variant, so a malformed value is
                        // handled however ParseFloat handles it. An element without a value
                        // attribute keeps 0.35.
                        hubRule.DowntownZoningPerc = StringParsers.ParseFloat(ics.GetAttribute("value"), 0, -1, NumberStyles.Any);
                    }
                    // Only the layout name is stored; it is matched against HubLayouts wherever
                    // the rule is used, not here.
                    if (ics.Name.Equals("hub_layout") && ics.HasAttribute("name"))
                    {
                        hubRule.HubLayoutName = ics.GetAttribute("name");
                    }
                    if (ics.Name.Equals("hub_type") && ics.HasAttribute("value"))
                    {
                        hubRule.TownshipType = ics.GetAttribute("value");
                    }
                    if (ics.Name.Equals("hub_size") && ics.HasAttribute("value"))
                    {
                        // hub_size fills WidthMinMax and height fills HeightMinMax, each as a
                        // Vector2 pair with no ordering check.
                        hubRule.WidthMinMax = StringParsers.ParseVector2(ics.GetAttribute("value"));
                    }
                    if (ics.Name.Equals("height") && ics.HasAttribute("value"))
                    {
                        hubRule.HeightMinMax = StringParsers.ParseVector2(ics.GetAttribute("value"));
                    }
                    if (ics.Name.Equals("path_radius") && ics.HasAttribute("value"))
                    {
                        // Same TryParse pattern as in the cell rules: only an integer replaces the
                        // current radius.
                        int pathRadius = hubRule.PathRadius;
                        if (int.TryParse(ics.GetAttribute("value"), out pathRadius))
                        {
                            hubRule.PathRadius = pathRadius;
                        }
                    }
                    if (ics.Name.Equals("prefab_rule"))
                    {
                        FilterData filterData = new FilterData();
                        string prefabRuleName = string.Empty;
                        if (ics.HasAttribute("name"))
                        {
                            prefabRuleName = ics.GetAttribute("name");
                        }
                        // Unlike loadRulesets, the probability is preset to 1 here. A prefab_rule
                        // with no prob, or an unparsable one, is stored with 1. The first entry of
                        // a given name wins, and unnamed entries are dropped.
                        filterData.Probability = 1f;
                        if (ics.HasAttribute("prob"))
                        {
                            float prob = 0f;
                            if (StringParsers.TryParseFloat(ics.GetAttribute("prob"), out prob, 0, -1, NumberStyles.Any))
                            {
                                filterData.Probability = prob;
                            }
                        }
                        if (prefabRuleName != string.Empty && !hubRule.PrefabSpawnRules.ContainsKey(prefabRuleName))
                        {
                            hubRule.PrefabSpawnRules[prefabRuleName] = filterData;
                        }
                    }
                    if (ics.Name.Equals("street_gen"))
                    {
                        // Level and LengthMultiplier restart from the RoadCreator values every
                        // time a street_gen element is seen. They are replaced only by attributes
                        // that parse as integers: length_multiplier='2' gives 2, while '1.5' fails
                        // int.TryParse and keeps RoadCreator.LenMod.
                        hubRule.StreetGenData.Level = RoadCreator.Level;
                        if (ics.HasAttribute("level"))
                        {
                            int level = 0;
                            if (int.TryParse(ics.GetAttribute("level"), out level))
                            {
                                hubRule.StreetGenData.Level = level;
                            }
                        }
                        hubRule.StreetGenData.LengthMultiplier = RoadCreator.LenMod;
                        if (ics.HasAttribute("length_multiplier"))
                        {
                            int lengthMultiplier = 0;
                            if (int.TryParse(ics.GetAttribute("length_multiplier"), out lengthMultiplier))
                            {
                                hubRule.StreetGenData.LengthMultiplier = lengthMultiplier;
                            }
                        }
                        // Runs after the attributes so that the child elements set the axiom,
                        // rules and alternate commands. Each call starts the rule dictionary over,
                        // so with several street_gen elements only the last one's rules remain.
                        RulesFromXml.parseStreetGenData(hubRule.StreetGenData, ics, ref _rulesFound);
                    }
                }
                // Applied after all children are read. The fallback therefore covers both a hub
                // rule with no street_gen at all and one whose street_gen had no rule child. In
                // the first case only Rules is filled; Level, LengthMultiplier, Axiom and
                // AltCommands stay as the new StreetGenerationData made them.
                if (!_rulesFound)
                {
                    hubRule.StreetGenData.Rules = RoadCreator.rules;
                }
                // Stored under Name; a later hub rule of the same name replaces this one.
                _rules.HubRules[hubRule.Name] = hubRule;
            }
        }

        /// <summary>
        /// Resets the street grammar to its defaults: an empty rule map, RoadCreator.Axiom, and '+'
        /// and '-' as alternate commands. It then applies the axiom, rule and alt_commands children
        /// in document order. It changes nothing else in _sgd, and through _rulesFound it reports
        /// only that at least one rule was added; it never sets the flag back to false.
        /// </summary>
        private static void parseStreetGenData(StreetGenerationData _sgd, XmlElement _root, ref bool _rulesFound)
        {
            _sgd.Rules = new Dictionary<string, string>();
            _sgd.Axiom = RoadCreator.Axiom;
            _sgd.AltCommands = new string[2] { "+", "-" };
            foreach (XmlNode childNode in _root.ChildNodes)
            {
                if (childNode.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                XmlElement line = (XmlElement)childNode;
                // A later axiom element replaces an earlier one. An axiom without a value
                // attribute keeps RoadCreator.Axiom.
                if (line.Name.Equals("axiom") && line.HasAttribute("value"))
                {
                    _sgd.Axiom = line.GetAttribute("value");
                }
                // Each rule maps its char attribute to its replace_with text. The attribute is
                // used as a whole string and is not checked to be one character. Dictionary.Add
                // throws ArgumentException when the same char appears twice within one street_gen.
                if (line.Name.Equals("rule") && line.HasAttribute("char") && line.HasAttribute("replace_with"))
                {
                    _rulesFound = true;
                    _sgd.Rules.Add(line.GetAttribute("char"), line.GetAttribute("replace_with"));
                }
                if (line.Name.Equals("alt_commands") && line.HasAttribute("chars"))
                {
                    // Split on commas with no trimming. chars='+,-,*' gives three commands, while
                    // '+, -' gives '+' and ' -'.
                    _sgd.AltCommands = line.GetAttribute("chars").Split(',');
                }
            }
        }

        /// <summary>
        /// Builds one WildernessRule per element child. spawn_min_max is read from the element
        /// itself, and path_radius and prefab_rule from its children. The path radius defaults to 2
        /// and each prefab rule's probability to 1. Prefab rule names are first-wins within one
        /// wilderness rule, while wilderness rules of the same name replace earlier ones.
        /// </summary>
        static void loadWildernessRules(WorldGenerationRules _rules, XmlElement _root)
        {
            foreach (XmlNode childNode in _root.ChildNodes)
            {
                if (childNode.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                XmlElement line = (XmlElement)childNode;
                WildernessRule wildernessRule = new WildernessRule();
                if (line.HasAttribute("name"))
                {
                    wildernessRule.Name = line.GetAttribute("name");
                }
                // Parsed as a Vector2 pair; without the attribute, SpawnMinMax stays at the
                // WildernessRule default.
                if (line.HasAttribute("spawn_min_max"))
                {
                    wildernessRule.SpawnMinMax = StringParsers.ParseVector2(line.GetAttribute("spawn_min_max"));
                }
                wildernessRule.PrefabSpawnRules = new Dictionary<string, FilterData>();
                // Set before the children are read, so a path_radius child can still override the
                // 2.
                wildernessRule.PathRadius = 2;
                foreach (XmlNode innerNode in childNode.ChildNodes)
                {
                    if (innerNode.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }
                    XmlElement ics = (XmlElement)innerNode;
                    if (ics.Name.Equals("path_radius") && ics.HasAttribute("value"))
                    {
                        // Only a value that int.TryParse accepts replaces the current radius; '4'
                        // gives 4, and 'x' keeps 2.
                        int pathRadius = wildernessRule.PathRadius;
                        if (int.TryParse(ics.GetAttribute("value"), out pathRadius))
                        {
                            wildernessRule.PathRadius = pathRadius;
                        }
                    }
                    if (ics.Name.Equals("prefab_rule"))
                    {
                        FilterData filterData = new FilterData();
                        string prefabRuleName = string.Empty;
                        if (ics.HasAttribute("name"))
                        {
                            prefabRuleName = ics.GetAttribute("name");
                        }
                        // As in loadHubRules: prob defaults to 1, an unparsable prob is ignored,
                        // and an unnamed prefab_rule is dropped.
                        filterData.Probability = 1f;
                        if (ics.HasAttribute("prob"))
                        {
                            float prob = 0f;
                            if (StringParsers.TryParseFloat(ics.GetAttribute("prob"), out prob, 0, -1, NumberStyles.Any))
                            {
                                filterData.Probability = prob;
                            }
                        }
                        if (prefabRuleName != string.Empty && !wildernessRule.PrefabSpawnRules.ContainsKey(prefabRuleName))
                        {
                            wildernessRule.PrefabSpawnRules[prefabRuleName] = filterData;
                        }
                    }
                }
                // Stored under Name, replacing any earlier wilderness rule with the same name.
                _rules.WildernessRules[wildernessRule.Name] = wildernessRule;
            }
        }

        /// <summary>
        /// Builds one PrefabSpawnRule per element child and appends a PrefabInfo for each prefab
        /// child in document order. Unlike the name-keyed maps elsewhere, this list keeps
        /// duplicates. Each PrefabInfo starts from fixed defaults (empty name and biome,
        /// probability 1, minimum repeat distance 300, counts 1 to 10), and the attributes override
        /// them one by one.
        /// </summary>
        private static void loadPrefabRules(WorldGenerationRules _rules, XmlElement _root)
        {
            foreach (XmlNode childNode in _root.ChildNodes)
            {
                if (childNode.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                XmlElement line = (XmlElement)childNode;
                PrefabSpawnRule prefabSpawnRule = new PrefabSpawnRule();
                if (line.HasAttribute("name"))
                {
                    prefabSpawnRule.Name = line.GetAttribute("name");
                }
                // A new list for every rule, so a rule without prefab children has an empty list
                // rather than null.
                prefabSpawnRule.prefabs = new List<PrefabInfo>();
                foreach (XmlNode innerNode in line.ChildNodes)
                {
                    if (innerNode.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }
                    XmlElement ics = (XmlElement)innerNode;
                    if (innerNode.Name.Equals("prefab"))
                    {
                        PrefabInfo prefab = new PrefabInfo();
                        prefab.Biome = string.Empty;
                        prefab.Name = string.Empty;
                        if (ics.HasAttribute("name"))
                        {
                            prefab.Name = ics.GetAttribute("name");
                        }
                        // A rule attribute marks the entry as a filtered list and replaces Name.
                        // When both name and rule are present the rule text wins: name='a'
                        // rule='b' gives Name 'b' with FilteredList set.
                        if (ics.HasAttribute("rule"))
                        {
                            prefab.FilteredList = true;
                            prefab.Name = ics.GetAttribute("rule");
                        }
                        prefab.Prob = 1f;
                        if (ics.HasAttribute("prob"))
                        {
                            float prob = 0f;
                            if (StringParsers.TryParseFloat(ics.GetAttribute("prob"), out prob, 0, -1, NumberStyles.Any))
                            {
                                prefab.Prob = prob;
                            }
                        }
                        // MinRepeatDistance is parsed with StringParsers.TryParseSInt32 in integer
                        // style. A value that it rejects keeps 300.
                        prefab.MinRepeatDistance = 300;
                        if (ics.HasAttribute("min_repeat_distance"))
                        {
                            int minRepeatDistance = 0;
                            if (StringParsers.TryParseSInt32(ics.GetAttribute("min_repeat_distance"), out minRepeatDistance, 0, -1, NumberStyles.Integer))
                            {
                                prefab.MinRepeatDistance = minRepeatDistance;
                            }
                        }
                        // The two counts are parsed independently with int.TryParse and stored
                        // without being compared. min_count='12' alone gives MinCount 12 and
                        // MaxCount 10.
                        prefab.MinCount = 1;
                        if (ics.HasAttribute("min_count"))
                        {
                            int minCount = 0;
                            if (int.TryParse(ics.GetAttribute("min_count"), out minCount))
                            {
                                prefab.MinCount = minCount;
                            }
                        }
                        prefab.MaxCount = 10;
                        if (ics.HasAttribute("max_count"))
                        {
                            int maxCount = 0;
                            if (int.TryParse(ics.GetAttribute("max_count"), out maxCount))
                            {
                                prefab.MaxCount = maxCount;
                            }
                        }
                        // Added even when it has neither a name nor a rule attribute, in which
                        // case Name stays empty.
                        prefabSpawnRule.prefabs.Add(prefab);
                    }
                }
                // Stored under Name; a later prefab rule of the same name replaces this one
                // together with its whole list.
                _rules.PrefabSpawnRules[prefabSpawnRule.Name] = prefabSpawnRule;
            }
        }

        /// <summary>
        /// Builds one BiomeSpawnRule per element child and collects three kinds of ranges:
        /// biome_generator, distance_from_center and terrain_generator children each add a Vector2
        /// to their own list. A list is created only when the first child of its kind appears. A
        /// rule with no children of a kind keeps that list as the BiomeSpawnRule constructor left
        /// it, while a child without a range attribute still creates an empty list. Several
        /// children of one kind add several ranges in document order.
        /// </summary>
        private static void loadBiomeSpawnRules(WorldGenerationRules _rules, XmlElement _root)
        {
            foreach (XmlNode childNode in _root.ChildNodes)
            {
                if (childNode.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                XmlElement line = (XmlElement)childNode;
                BiomeSpawnRule biomeSpawnRule = new BiomeSpawnRule();
                if (line.HasAttribute("name"))
                {
                    biomeSpawnRule.Name = line.GetAttribute("name");
                }
                foreach (XmlNode innerNode in line.ChildNodes)
                {
                    if (innerNode.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }
                    XmlElement ics = (XmlElement)innerNode;
                    if (ics.Name.Equals("biome_generator"))
                    {
                        // The null check creates the list once per rule, so later children of the
                        // same kind append to it instead of replacing it.
                        if (biomeSpawnRule.BiomeGenRanges == null)
                        {
                            biomeSpawnRule.BiomeGenRanges = new List<Vector2>();
                        }
                        if (ics.HasAttribute("range"))
                        {
                            biomeSpawnRule.BiomeGenRanges.Add(StringParsers.ParseVector2(ics.GetAttribute("range")));
                        }
                    }
                    if (ics.Name.Equals("distance_from_center"))
                    {
                        if (biomeSpawnRule.DistanceFromCenterRanges == null)
                        {
                            biomeSpawnRule.DistanceFromCenterRanges = new List<Vector2>();
                        }
                        if (ics.HasAttribute("range"))
                        {
                            biomeSpawnRule.DistanceFromCenterRanges.Add(StringParsers.ParseVector2(ics.GetAttribute("range")));
                        }
                    }
                    if (ics.Name.Equals("terrain_generator"))
                    {
                        if (biomeSpawnRule.TerrainGenRanges == null)
                        {
                            biomeSpawnRule.TerrainGenRanges = new List<Vector2>();
                        }
                        if (ics.HasAttribute("range"))
                        {
                            biomeSpawnRule.TerrainGenRanges.Add(StringParsers.ParseVector2(ics.GetAttribute("range")));
                        }
                    }
                }
                // Stored under Name, replacing any earlier biome spawn rule of the same name.
                _rules.BiomeSpawnRules[biomeSpawnRule.Name] = biomeSpawnRule;
            }
        }

        /// <summary>
        /// Builds one HubLayout per element child from its township_type, street or path, and lot
        /// children. A missing required attribute, or an empty township type, logs a message and
        /// breaks out of that layout's child loop. The remaining children are ignored, but the
        /// layout is still stored with whatever was read before, and the incomplete street or lot
        /// is not added.
        /// </summary>
        private static void loadHubLayouts(WorldGenerationRules _rules, XmlElement _root)
        {
            foreach (XmlNode childNode in _root.ChildNodes)
            {
                if (childNode.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                XmlElement line = (XmlElement)childNode;
                HubLayout hubLayout = new HubLayout();
                if (line.HasAttribute("name"))
                {
                    hubLayout.Name = line.GetAttribute("name");
                }
                // Both lists are created before any child is read, so even a layout cut short by a
                // break has non-null, possibly empty lists.
                hubLayout.Streets = new List<HubLayout.StreetInfo>();
                hubLayout.Lots = new List<HubLayout.LotInfo>();
                foreach (XmlNode innerNode in line.ChildNodes)
                {
                    if (innerNode.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }
                    XmlElement ics = (XmlElement)innerNode;
                    if (ics.Name.Equals("township_type") && ics.HasAttribute("value"))
                    {
                        hubLayout.TownshipType = ics.GetAttribute("value");
                        // Only an attribute that is present but empty stops the layout here. A
                        // township_type element with no value attribute is passed over and the
                        // loop goes on.
                        if (hubLayout.TownshipType == string.Empty)
                        {
                            Log.Out("HubLayout does not contain a township type!");
                            break;
                        }
                    }
                    if (ics.Name.Equals("street") || ics.Name.Equals("path"))
                    {
                        // street and path children are parsed alike into a StreetInfo, starting
                        // from block value 29 for the material and a radius of 7. Name is set only
                        // when given.
                        HubLayout.StreetInfo street = default(HubLayout.StreetInfo);
                        street.PathMaterial = Block.GetBlockValue(29);
                        street.PathRadius = 7;
                        if (ics.HasAttribute("name"))
                        {
                            street.Name = ics.GetAttribute("name");
                        }
                        if (ics.HasAttribute("start_point"))
                        {
                            street.StartPoint = StringParsers.ParseVector2(ics.GetAttribute("start_point"));
                        }
                        else
                        {
                            Log.Out("Start point not found for street in hub layout: " + hubLayout.Name);
                            // The break leaves the whole child loop, not just this street, so
                            // later streets and lots of this layout are not read. The same holds
                            // for the missing end point below.
                            break;
                        }
                        if (ics.HasAttribute("end_point"))
                        {
                            street.EndPoint = StringParsers.ParseVector2(ics.GetAttribute("end_point"));
                        }
                        else
                        {
                            Log.Out("End point not found for street in hub layout: " + hubLayout.Name);
                            break;
                        }
                        if (ics.HasAttribute("path_material"))
                        {
                            // The material is looked up by block name. Any string given is passed
                            // to Block.GetBlockValue as is.
                            street.PathMaterial = Block.GetBlockValue(ics.GetAttribute("path_material"), false);
                        }
                        if (ics.HasAttribute("path_radius"))
                        {
                            int pathRadius = street.PathRadius;
                            // A path_radius that is not an integer keeps the default of 7.
                            if (int.TryParse(ics.GetAttribute("path_radius"), out pathRadius))
                            {
                                street.PathRadius = pathRadius;
                            }
                        }
                        hubLayout.Streets.Add(street);
                    }
                    if (ics.Name.Equals("lot"))
                    {
                        // LotInfo starts zeroed. min_x_y is required and becomes Position; without
                        // it the lot and the rest of the layout's children are dropped.
                        HubLayout.LotInfo lot = default(HubLayout.LotInfo);
                        if (ics.HasAttribute("name"))
                        {
                            lot.Name = ics.GetAttribute("name");
                        }
                        if (ics.HasAttribute("min_x_y"))
                        {
                            lot.Position = StringParsers.ParseVector2(ics.GetAttribute("min_x_y"));
                        }
                        else
                        {
                            Log.Out("Spawn point not found for lot in hub layout: " + hubLayout.Name);
                            break;
                        }
                        // The rotation_to_road attribute is stored as RotationFromNorth. It
                        // defaults to 0 and keeps 0 when the text is not an integer.
                        lot.RotationFromNorth = 0;
                        if (ics.HasAttribute("rotation_to_road"))
                        {
                            int rotation = lot.RotationFromNorth;
                            if (int.TryParse(ics.GetAttribute("rotation_to_road"), out rotation))
                            {
                                lot.RotationFromNorth = rotation;
                            }
                        }
                        // A lot with a prefab needs no size and gets no Zoning assignment; without
                        // a prefab, size is required and zoning defaults to empty. For example, a
                        // lot with min_x_y='0,0' and size='20,20' gets zoning '', a lot with
                        // prefab='p' skips both, and a lot with neither stops the layout.
                        if (ics.HasAttribute("prefab"))
                        {
                            lot.PrefabName = ics.GetAttribute("prefab");
                        }
                        else
                        {
                            if (ics.HasAttribute("size"))
                            {
                                lot.Size = StringParsers.ParseVector2(ics.GetAttribute("size"));
                            }
                            else
                            {
                                Log.Out("Size not found for lot in hub layout: " + hubLayout.Name);
                                break;
                            }
                            lot.Zoning = string.Empty;
                            if (ics.HasAttribute("zoning"))
                            {
                                lot.Zoning = ics.GetAttribute("zoning");
                            }
                        }
                        // Lots are appended in document order, and duplicates are kept.
                        hubLayout.Lots.Add(lot);
                    }
                }
                // Stored under Name, so a later layout with the same name replaces this one, even
                // if it was cut short.
                _rules.HubLayouts[hubLayout.Name] = hubLayout;
            }
        }

        /// <summary>
        /// Builds one TGMCustom per named element child. base_height and water_level set its
        /// levels, module children build noise modules through parseModule, and an output child
        /// picks which named module is the result. Children are processed strictly in document
        /// order, so a module can reference only named modules above it, and output can select only
        /// a module already parsed. Elements without a name attribute are skipped entirely.
        /// </summary>
        private static void loadTerrainGenerators(WorldGenerationRules _rules, XmlElement _root)
        {
            foreach (XmlNode childNode in _root.ChildNodes)
            {
                if (childNode.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                TGMCustom generator = new TGMCustom();
                XmlElement line = (XmlElement)childNode;
                if (line.HasAttribute("name"))
                {
                    // The generator is registered under its name before its attributes and
                    // children are read. A duplicate name replaces the earlier generator.
                    _rules.TerrainGenerators[line.GetAttribute("name")] = generator;
                    if (line.HasAttribute("base_height"))
                    {
                        // int.Parse throws on text that is not an integer. A parsed value is
                        // clamped to 0..255, so '300' gives 255 and '-5' gives 0.
                        generator.BaseHeight = Mathf.Clamp(int.Parse(line.GetAttribute("base_height")), 0, 255);
                    }
                    if (line.HasAttribute("water_level"))
                    {
                        generator.WaterLevel = Mathf.Clamp(int.Parse(line.GetAttribute("water_level")), 0, 255);
                    }
                    else
                    {
                        // Without water_level, the water level copies BaseHeight as it stands
                        // here: the parsed base_height, or TGMCustom's default when that attribute
                        // was also absent.
                        generator.WaterLevel = generator.BaseHeight;
                    }
                    foreach (XmlNode innerNode in line.ChildNodes)
                    {
                        if (innerNode.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }
                        XmlElement ics = (XmlElement)innerNode;
                        if (ics.Name.Equals("module"))
                        {
                            IModule module = null;
                            string name = "";
                            int addSeed = 0;
                            bool noseed = false;
                            if (ics.HasAttribute("name"))
                            {
                                name = ics.GetAttribute("name");
                            }
                            if (ics.HasAttribute("seed_additive"))
                            {
                                // The TryParse result is discarded. A malformed seed_additive
                                // leaves addSeed at 0, because TryParse outputs 0 on failure.
                                int.TryParse(ics.GetAttribute("seed_additive"), out addSeed);
                            }
                            if (ics.HasAttribute("no_seed"))
                            {
                                // noSeed starts false and is changed only through TryParseBool.
                                // Both it and the seed additive are only recorded here, next to
                                // the module.
                                StringParsers.TryParseBool(ics.GetAttribute("no_seed"), out noseed, 0, -1, true);
                            }
                            if (!ics.HasAttribute("type"))
                            {
                                // A module without a type is skipped before anything is built or
                                // recorded, so modules that reference its name will not find it.
                                continue;
                            }
                            // The type text must match an enum member name exactly, because case
                            // is not ignored here.
                            LibNoiseModuleTypes moduleType = EnumUtils.Parse<LibNoiseModuleTypes>(ics.GetAttribute("type"), _ignoreCase: false);
                            // parseModule resolves source references through
                            // generator.ModuleDataDict, which holds only the modules recorded so
                            // far. It may return null, and a null module is still recorded below,
                            // so any module built on it also comes back null.
                            module = RulesFromXml.parseModule(_rules, ics, generator, moduleType);
                            // Unnamed modules are built but not recorded, so nothing can reference
                            // them and output cannot select them. A repeated name replaces the
                            // earlier entry for every module parsed after it.
                            if (name != "")
                            {
                                TGMCustom.IModuleData moduleData = default(TGMCustom.IModuleData);
                                moduleData.module = module;
                                moduleData.type = moduleType;
                                moduleData.seedAdditive = addSeed;
                                moduleData.noSeed = noseed;
                                generator.ModuleDataDict[name] = moduleData;
                            }
                        }
                        if (ics.Name.Equals("output") && ics.HasAttribute("module"))
                        {
                            string key = ics.GetAttribute("module");
                            // An output naming an unknown module is ignored. With several outputs,
                            // the last matching one stays in effect, and one that names a recorded
                            // null module sets OutputModule to null.
                            if (generator.ModuleDataDict.ContainsKey(key))
                            {
                                generator.OutputModule = generator.ModuleDataDict[key].module;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same process as loadTerrainGenerators but writes into BiomeGenerators.
        /// BaseHeight is set to 0 and then clamped the same way when base_height is given, and no
        /// water level is read or set. Module and output children follow the same ordering and
        /// naming rules, and a generator without a name is skipped.
        /// </summary>
        private static void loadBiomeGenerators(WorldGenerationRules _rules, XmlElement _root)
        {
            foreach (XmlNode childNode in _root.ChildNodes)
            {
                if (childNode.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                TGMCustom generator = new TGMCustom();
                XmlElement line = (XmlElement)childNode;
                if (line.HasAttribute("name"))
                {
                    _rules.BiomeGenerators[line.GetAttribute("name")] = generator;
                    // Set to 0 before parsing, so a biome generator without base_height does not
                    // keep TGMCustom's own default.
                    generator.BaseHeight = 0;
                    if (line.HasAttribute("base_height"))
                    {
                        generator.BaseHeight = Mathf.Clamp(int.Parse(line.GetAttribute("base_height")), 0, 255);
                    }
                    foreach (XmlNode innerNode in line.ChildNodes)
                    {
                        if (innerNode.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }
                        XmlElement ics = (XmlElement)innerNode;
                        if (ics.Name.Equals("module"))
                        {
                            IModule module = null;
                            string name = "";
                            int addSeed = 0;
                            bool noseed = false;
                            if (ics.HasAttribute("name"))
                            {
                                name = ics.GetAttribute("name");
                            }
                            if (ics.HasAttribute("seed_additive"))
                            {
                                // As in the terrain loader, a malformed value leaves the additive
                                // at 0.
                                int.TryParse(ics.GetAttribute("seed_additive"), out addSeed);
                            }
                            if (ics.HasAttribute("no_seed"))
                            {
                                StringParsers.TryParseBool(ics.GetAttribute("no_seed"), out noseed, 0, -1, true);
                            }
                            if (!ics.HasAttribute("type"))
                            {
                                continue;
                            }
                            // Case-sensitive, like the terrain loader; a child without a type was
                            // already skipped above.
                            LibNoiseModuleTypes moduleType = EnumUtils.Parse<LibNoiseModuleTypes>(ics.GetAttribute("type"), _ignoreCase: false);
                            module = RulesFromXml.parseModule(_rules, ics, generator, moduleType);
                            if (name != "")
                            {
                                TGMCustom.IModuleData moduleData = default(TGMCustom.IModuleData);
                                moduleData.module = module;
                                moduleData.type = moduleType;
                                moduleData.seedAdditive = addSeed;
                                moduleData.noSeed = noseed;
                                generator.ModuleDataDict[name] = moduleData;
                            }
                        }
                        // Selects the biome generator's result from the modules recorded so far;
                        // an unknown name leaves OutputModule unchanged.
                        if (ics.Name.Equals("output") && ics.HasAttribute("module"))
                        {
                            string key = ics.GetAttribute("module");
                            if (generator.ModuleDataDict.ContainsKey(key))
                            {
                                generator.OutputModule = generator.ModuleDataDict[key].module;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one LibNoise module of moduleType from the property children of a module element.
        /// The properties are first gathered into a name-to-value map, in which the last duplicate
        /// wins and entries without a value are skipped. The shared noise settings are read from it
        /// once, and then the switch builds the chosen type. Modules that combine others look up
        /// their source names in customTG.ModuleDataDict and return null, through the break and the
        /// final return, when any named source is missing, unrecorded or null itself.
        /// </summary>
        private static IModule parseModule(WorldGenerationRules _rules, XmlElement _root, TGMCustom customTG, LibNoiseModuleTypes moduleType)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            foreach (XmlNode childNode in _root.ChildNodes)
            {
                if (childNode.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                XmlElement line = (XmlElement)childNode;
                if (line.Name.Equals("property"))
                {
                    string propertyName = string.Empty;
                    string value = string.Empty;
                    // A property needs both a name and a value attribute; one with a name alone
                    // adds nothing, so it cannot blank out an earlier value.
                    if (line.HasAttribute("name"))
                    {
                        propertyName = line.GetAttribute("name");
                        if (line.HasAttribute("value"))
                        {
                            value = line.GetAttribute("value");
                            dictionary[propertyName] = value;
                        }
                    }
                }
            }
            // Defaults shared by the generator types below: frequency 1, lacunarity 0, standard
            // quality, one octave and persistence 0. Types that do not use a setting ignore it.
            float frequency = 1f;
            float lacunarity = 0f;
            NoiseQuality noiseQuality = NoiseQuality.Standard;
            int octaveCount = 1;
            float persistence = 0f;
            if (dictionary.ContainsKey("frequency"))
            {
                // A frequency property is read here for every type, but only the cases that assign
                // Frequency from this value use it.
                frequency = StringParsers.ParseFloat(dictionary["frequency"], 0, -1, NumberStyles.Any);
            }
            if (dictionary.ContainsKey("lacunarity"))
            {
                lacunarity = StringParsers.ParseFloat(dictionary["lacunarity"], 0, -1, NumberStyles.Any);
            }
            // Both spellings are accepted, and the camel-case key wins if both are given. The
            // integer is clamped to 0..2 before the cast, so '5' gives quality 2, and int.Parse
            // throws on non-integer text such as '1.0'.
            if (dictionary.ContainsKey("noiseQuality"))
            {
                noiseQuality = (NoiseQuality)Mathf.Clamp(int.Parse(dictionary["noiseQuality"]), 0, 2);
            }
            else if (dictionary.ContainsKey("noisequality"))
            {
                noiseQuality = (NoiseQuality)Mathf.Clamp(int.Parse(dictionary["noisequality"]), 0, 2);
            }
            // The octave count accepts the same two spellings, is parsed with int.Parse and is not
            // clamped.
            if (dictionary.ContainsKey("octaveCount"))
            {
                octaveCount = int.Parse(dictionary["octaveCount"]);
            }
            else if (dictionary.ContainsKey("octavecount"))
            {
                octaveCount = int.Parse(dictionary["octavecount"]);
            }
            if (dictionary.ContainsKey("persistence"))
            {
                persistence = StringParsers.ParseFloat(dictionary["persistence"], 0, -1, NumberStyles.Any);
            }
            // Each case either returns a new module or breaks to the final return null. Properties
            // that a case does not read are ignored, and a module type not listed here also yields
            // null.
            switch (moduleType)
            {
                case LibNoiseModuleTypes.AbsoluteOutput:
                    // Single-source transforms share one guard: sourceModule must be given, must
                    // name a recorded module, and that module must not be null.
                    if (dictionary.ContainsKey("sourceModule") && customTG.ModuleDataDict.ContainsKey(dictionary["sourceModule"]) && customTG.ModuleDataDict[dictionary["sourceModule"]].module != null)
                    {
                        return new AbsoluteOutput(customTG.ModuleDataDict[dictionary["sourceModule"]].module);
                    }
                    break;
                case LibNoiseModuleTypes.Add:
                    // Two-source combinations need both names to resolve to non-null modules. A
                    // missing second source alone makes the result null.
                    if (dictionary.ContainsKey("sourceModule1") && dictionary.ContainsKey("sourceModule2") && customTG.ModuleDataDict.ContainsKey(dictionary["sourceModule1"]) && customTG.ModuleDataDict.ContainsKey(dictionary["sourceModule2"]) && customTG.ModuleDataDict[dictionary["sourceModule1"]].module != null && customTG.ModuleDataDict[dictionary["sourceModule2"]].module != null)
                    {
                        return new Add(customTG.ModuleDataDict[dictionary["sourceModule1"]].module, customTG.ModuleDataDict[dictionary["sourceModule2"]].module);
                    }
                    break;
                case LibNoiseModuleTypes.BiasOutput:
                    if (dictionary.ContainsKey("sourceModule") && customTG.ModuleDataDict.ContainsKey(dictionary["sourceModule"]) && customTG.ModuleDataDict[dictionary["sourceModule"]].module != null)
                    {
                        // Bias starts at 0 and is replaced only when a bias property is present.
                        BiasOutput biasOutput = new BiasOutput(customTG.ModuleDataDict[dictionary["sourceModule"]].module, 0.0);
                        if (dictionary.ContainsKey("bias"))
                        {
                            biasOutput.Bias = StringParsers.ParseFloat(dictionary["bias"], 0, -1, NumberStyles.Any);
                        }
                        return biasOutput;
                    }
                    break;
                case LibNoiseModuleTypes.Blend:
                    if (dictionary.ContainsKey("sourceModule1") && dictionary.ContainsKey("sourceModule2") && dictionary.ContainsKey("controlModule") && customTG.ModuleDataDict.ContainsKey(dictionary["sourceModule1"]) && customTG.ModuleDataDict.ContainsKey(dictionary["sourceModule2"]) && customTG.ModuleDataDict.ContainsKey(dictionary["controlModule"]) && customTG.ModuleDataDict[dictionary["sourceModule1"]].module != null && customTG.ModuleDataDict[dictionary["sourceModule2"]].module != null && customTG.ModuleDataDict[dictionary["controlModule"]].module != null)
                    {
                        // sourceModule1 becomes the lower source and sourceModule2 the upper, with
                        // controlModule choosing between them. The bounds default to 0 and 1, and
                        // smoothStep is set only when given.
                        Blender blender = new Blender();
                        blender.ControlModule = customTG.ModuleDataDict[dictionary["controlModule"]].module;
                        blender.SourceModuleUpper = customTG.ModuleDataDict[dictionary["sourceModule2"]].module;
                        blender.SourceModuleLower = customTG.ModuleDataDict[dictionary["sourceModule1"]].module;
                        blender.UpperBound = 1f;
                        blender.LowerBound = 0f;
                        if (dictionary.ContainsKey("upperBound"))
                        {
                            blender.UpperBound = StringParsers.ParseFloat(dictionary["upperBound"], 0, -1, NumberStyles.Any);
                        }
                        if (dictionary.ContainsKey("lowerBound"))
                        {
                            blender.LowerBound = StringParsers.ParseFloat(dictionary["lowerBound"], 0, -1, NumberStyles.Any);
                        }
                        if (dictionary.ContainsKey("smoothStep"))
                        {
                            blender.SmoothStep = StringParsers.ParseBool(dictionary["smoothStep"], 0, -1, true);
                        }
                        return blender;
                    }
                    break;
                case LibNoiseModuleTypes.ClampOutput:
                    if (dictionary.ContainsKey("sourceModule") && customTG.ModuleDataDict.ContainsKey(dictionary["sourceModule"]) && customTG.ModuleDataDict[dictionary["sourceModule"]].module != null)
                    {
                        // Without bounds, the clamp keeps ClampOutput's own default range. A
                        // bounds pair is passed as lower x and upper y, for example '-1,1'.
                        ClampOutput clampOutput = new ClampOutput(customTG.ModuleDataDict[dictionary["sourceModule"]].module);
                        if (dictionary.ContainsKey("bounds"))
                        {
                            Vector2 bounds = StringParsers.ParseVector2(dictionary["bounds"]);
                            clampOutput.SetBounds(bounds.x, bounds.y);
                        }
                        return clampOutput;
                    }
                    break;
                case LibNoiseModuleTypes.CurveOutput:
                    if (dictionary.ContainsKey("sourceModule") && customTG.ModuleDataDict.ContainsKey(dictionary["sourceModule"]) && customTG.ModuleDataDict[dictionary["sourceModule"]].module != null)
                    {
                        CurveOutput curveOutput = new CurveOutput(customTG.ModuleDataDict[dictionary["sourceModule"]].module);
                        // Control points are separated by ';' and each piece is parsed as a
                        // Vector2, with x as the input and y as the output, in the given order.
                        // Three pieces give three points. Without the property, the curve keeps
                        // the ControlPoints it was constructed with.
                        if (dictionary.ContainsKey("controlPoints"))
                        {
                            curveOutput.ControlPoints = new List<CurveControlPoint>();
                            string[] controlPoints = dictionary["controlPoints"].Split(';');
                            foreach (string s in controlPoints)
                            {
                                Vector2 point = StringParsers.ParseVector2(s);
                                CurveControlPoint controlPoint = default(CurveControlPoint);
                                controlPoint.Input = point.x;
                                controlPoint.Output = point.y;
                                curveOutput.ControlPoints.Add(controlPoint);
                            }
                        }
                        return curveOutput;
                    }
                    break;
                case LibNoiseModuleTypes.DisplaceInput:
                    // DisplaceInput needs a source plus one displacement module for each of x, y
                    // and z. All four must resolve to non-null modules, or the result is null.
                    if (dictionary.ContainsKey("sourceModule") && dictionary.ContainsKey("xDisplaceModule") && dictionary.ContainsKey("yDisplaceModule") && dictionary.ContainsKey("zDisplaceModule") && customTG.ModuleDataDict.ContainsKey(dictionary["sourceModule"]) && customTG.ModuleDataDict.ContainsKey(dictionary["xDisplaceModule"]) && customTG.ModuleDataDict.ContainsKey(dictionary["yDisplaceModule"]) && customTG.ModuleDataDict.ContainsKey(dictionary["zDisplaceModule"]) && customTG.ModuleDataDict[dictionary["sourceModule"]].module != null && customTG.ModuleDataDict[dictionary["xDisplaceModule"]].module != null && customTG.ModuleDataDict[dictionary["yDisplaceModule"]].module != null && customTG.ModuleDataDict[dictionary["zDisplaceModule"]].module != null)
                    {
                        return new DisplaceInput(customTG.ModuleDataDict[dictionary["sourceModule"]].module, customTG.ModuleDataDict[dictionary["xDisplaceModule"]].module, customTG.ModuleDataDict[dictionary["yDisplaceModule"]].module, customTG.ModuleDataDict[dictionary["zDisplaceModule"]].module);
                    }
                    break;
                case LibNoiseModuleTypes.ExponentialOutput:
                    if (dictionary.ContainsKey("sourceModule") && customTG.ModuleDataDict.ContainsKey(dictionary["sourceModule"]) && customTG.ModuleDataDict[dictionary["sourceModule"]].module != null)
                    {
                        // The exponent starts at 0 and is set only when an exponent property is
                        // present.
                        ExponentialOutput exponentialOutput = new ExponentialOutput(customTG.ModuleDataDict[dictionary["sourceModule"]].module, 0.0);
                        if (dictionary.ContainsKey("exponent"))
                        {
                            exponentialOutput.Exponent = StringParsers.ParseFloat(dictionary["exponent"], 0, -1, NumberStyles.Any);
                        }
                        return exponentialOutput;
                    }
                    break;
                case LibNoiseModuleTypes.InvertInput:
                    if (dictionary.ContainsKey("sourceModule") && customTG.ModuleDataDict.ContainsKey(dictionary["sourceModule"]) && customTG.ModuleDataDict[dictionary["sourceModule"]].module != null)
                    {
                        return new InvertInput(customTG.ModuleDataDict[dictionary["sourceModule"]].module);
                    }
                    break;
                case LibNoiseModuleTypes.InvertOutput:
                    if (dictionary.ContainsKey("sourceModule") && customTG.ModuleDataDict.ContainsKey(dictionary["sourceModule"]) && customTG.ModuleDataDict[dictionary["sourceModule"]].module != null)
                    {
                        return new InvertOutput(customTG.ModuleDataDict[dictionary["sourceModule"]].module);
                    }
                    break;
                case LibNoiseModuleTypes.LargerOutput:
                    if (dictionary.ContainsKey("sourceModule1") && dictionary.ContainsKey("sourceModule2") && customTG.ModuleDataDict.ContainsKey(dictionary["sourceModule1"]) && customTG.ModuleDataDict.ContainsKey(dictionary["sourceModule2"]) && customTG.ModuleDataDict[dictionary["sourceModule1"]].module != null && customTG.ModuleDataDict[dictionary["sourceModule2"]].module != null)
                    {
                        // The LargerOutput type is built as a MaxValue module whose two sources
                        // are set through properties rather than through a constructor.
                        return new MaxValue
                        {
                            SourceModule1 = customTG.ModuleDataDict[dictionary["sourceModule1"]].module,
                            SourceModule2 = customTG.ModuleDataDict[dictionary["sourceModule2"]].module
                        };
                    }
                    break;
                case LibNoiseModuleTypes.Multiply:
                    if (dictionary.ContainsKey("sourceModule1") && dictionary.ContainsKey("sourceModule2") && customTG.ModuleDataDict.ContainsKey(dictionary["sourceModule1"]) && customTG.ModuleDataDict.ContainsKey(dictionary["sourceModule2"]) && customTG.ModuleDataDict[dictionary["sourceModule1"]].module != null && customTG.ModuleDataDict[dictionary["sourceModule2"]].module != null)
                    {
                        return new Multiply(customTG.ModuleDataDict[dictionary["sourceModule1"]].module, customTG.ModuleDataDict[dictionary["sourceModule2"]].module);
                    }
                    break;
                case LibNoiseModuleTypes.Power:
                    // Power takes its base from baseModule and its exponent source from
                    // powerModule; it does not use the sourceModule1 and sourceModule2 names.
                    if (dictionary.ContainsKey("baseModule") && dictionary.ContainsKey("powerModule") && customTG.ModuleDataDict.ContainsKey(dictionary["baseModule"]) && customTG.ModuleDataDict.ContainsKey(dictionary["powerModule"]) && customTG.ModuleDataDict[dictionary["baseModule"]].module != null && customTG.ModuleDataDict[dictionary["powerModule"]].module != null)
                    {
                        return new Power(customTG.ModuleDataDict[dictionary["baseModule"]].module, customTG.ModuleDataDict[dictionary["powerModule"]].module);
                    }
                    break;
                case LibNoiseModuleTypes.RotateInput:
                    if (dictionary.ContainsKey("sourceModule") && customTG.ModuleDataDict.ContainsKey(dictionary["sourceModule"]) && customTG.ModuleDataDict[dictionary["sourceModule"]].module != null)
                    {
                        RotateInput rotateInput = new RotateInput(customTG.ModuleDataDict[dictionary["sourceModule"]].module, 0.0, 0.0, 0.0);
                        // Each angle missing from the properties is 0. Present angles go through
                        // the one-argument ParseFloat overload, unlike the other floats here.
                        rotateInput.SetAngles(dictionary.ContainsKey("xAngle") ? StringParsers.ParseFloat(dictionary["xAngle"]) : 0, dictionary.ContainsKey("yAngle") ? StringParsers.ParseFloat(dictionary["yAngle"]) : 0, dictionary.ContainsKey("zAngle") ? StringParsers.ParseFloat(dictionary["zAngle"]) : 0);
                        return rotateInput;
                    }
                    break;
                case LibNoiseModuleTypes.ScaleBiasOutput:
                    if (dictionary.ContainsKey("sourceModule") && customTG.ModuleDataDict.ContainsKey(dictionary["sourceModule"]) && customTG.ModuleDataDict[dictionary["sourceModule"]].module != null)
                    {
                        // Bias and scale keep ScaleBiasOutput's own defaults unless given.
                        ScaleBiasOutput scaleBiasOutput = new ScaleBiasOutput(customTG.ModuleDataDict[dictionary["sourceModule"]].module);
                        if (dictionary.ContainsKey("bias"))
                        {
                            scaleBiasOutput.Bias = StringParsers.ParseFloat(dictionary["bias"], 0, -1, NumberStyles.Any);
                        }
                        if (dictionary.ContainsKey("scale"))
                        {
                            scaleBiasOutput.Scale = StringParsers.ParseFloat(dictionary["scale"], 0, -1, NumberStyles.Any);
                        }
                        return scaleBiasOutput;
                    }
                    break;
                case LibNoiseModuleTypes.ScaleInput:
                    if (dictionary.ContainsKey("sourceModule") && customTG.ModuleDataDict.ContainsKey(dictionary["sourceModule"]) && customTG.ModuleDataDict[dictionary["sourceModule"]].module != null)
                    {
                        // Scale factors start at 1 on every axis, and each x, y or z property
                        // replaces one of them. The source is assigned again after construction.
                        ScaleInput scaleInput = new ScaleInput(customTG.ModuleDataDict[dictionary["sourceModule"]].module, 1.0, 1.0, 1.0);
                        scaleInput.SourceModule = customTG.ModuleDataDict[dictionary["sourceModule"]].module;
                        if (dictionary.ContainsKey("x"))
                        {
                            scaleInput.X = StringParsers.ParseFloat(dictionary["x"], 0, -1, NumberStyles.Any);
                        }
                        if (dictionary.ContainsKey("y"))
                        {
                            scaleInput.Y = StringParsers.ParseFloat(dictionary["y"], 0, -1, NumberStyles.Any);
                        }
                        if (dictionary.ContainsKey("z"))
                        {
                            scaleInput.Z = StringParsers.ParseFloat(dictionary["z"], 0, -1, NumberStyles.Any);
                        }
                        return scaleInput;
                    }
                    break;
                case LibNoiseModuleTypes.ScaleOutput:
                    if (dictionary.ContainsKey("sourceModule") && customTG.ModuleDataDict.ContainsKey(dictionary["sourceModule"]) && customTG.ModuleDataDict[dictionary["sourceModule"]].module != null)
                    {
                        // The scale stays 1 when no scale property is given.
                        ScaleOutput scaleOutput = new ScaleOutput(customTG.ModuleDataDict[dictionary["sourceModule"]].module, 1.0);
                        if (dictionary.ContainsKey("scale"))
                        {
                            scaleOutput.Scale = StringParsers.ParseFloat(dictionary["scale"], 0, -1, NumberStyles.Any);
                        }
                        return scaleOutput;
                    }
                    break;
                case LibNoiseModuleTypes.Select:
                    if (dictionary.ContainsKey("controlModule") && dictionary.ContainsKey("sourceModule1") && dictionary.ContainsKey("sourceModule2") && customTG.ModuleDataDict.ContainsKey(dictionary["controlModule"]) && customTG.ModuleDataDict.ContainsKey(dictionary["sourceModule1"]) && customTG.ModuleDataDict.ContainsKey(dictionary["sourceModule2"]) && customTG.ModuleDataDict[dictionary["controlModule"]].module != null && customTG.ModuleDataDict[dictionary["sourceModule1"]].module != null && customTG.ModuleDataDict[dictionary["sourceModule2"]].module != null)
                    {
                        // The control module is passed first, followed by the two sources. bounds
                        // is a Vector2 of lower and upper bound, and edgeFalloff is optional.
                        Select select = new Select(customTG.ModuleDataDict[dictionary["controlModule"]].module, customTG.ModuleDataDict[dictionary["sourceModule1"]].module, customTG.ModuleDataDict[dictionary["sourceModule2"]].module);
                        if (dictionary.ContainsKey("bounds"))
                        {
                            Vector2 bounds = StringParsers.ParseVector2(dictionary["bounds"]);
                            select.SetBounds(bounds.x, bounds.y);
                        }
                        if (dictionary.ContainsKey("edgeFalloff"))
                        {
                            select.EdgeFalloff = StringParsers.ParseFloat(dictionary["edgeFalloff"], 0, -1, NumberStyles.Any);
                        }
                        return select;
                    }
                    break;
                case LibNoiseModuleTypes.SmallerOutput:
                    if (dictionary.ContainsKey("sourceModule1") && dictionary.ContainsKey("sourceModule2") && customTG.ModuleDataDict.ContainsKey(dictionary["sourceModule1"]) && customTG.ModuleDataDict.ContainsKey(dictionary["sourceModule2"]) && customTG.ModuleDataDict[dictionary["sourceModule1"]].module != null && customTG.ModuleDataDict[dictionary["sourceModule2"]].module != null)
                    {
                        // Built from the same two-source guard as Add and Multiply.
                        return new SmallerOutput(customTG.ModuleDataDict[dictionary["sourceModule1"]].module, customTG.ModuleDataDict[dictionary["sourceModule2"]].module);
                    }
                    break;
                case LibNoiseModuleTypes.Terrace:
                    if (dictionary.ContainsKey("sourceModule") && customTG.ModuleDataDict.ContainsKey(dictionary["sourceModule"]) && customTG.ModuleDataDict[dictionary["sourceModule"]].module != null)
                    {
                        Terrace terrace = new Terrace(customTG.ModuleDataDict[dictionary["sourceModule"]].module);
                        if (dictionary.ContainsKey("invertTerraces"))
                        {
                            terrace.InvertTerraces = StringParsers.ParseBool(dictionary["invertTerraces"], 0, -1, true);
                        }
                        // The control points are a fixed list, assigned after invertTerraces and
                        // not read from properties, so every Terrace module gets the same six
                        // terraces.
                        terrace.ControlPoints = new List<double>
                        {
                            2.0, 23.0, 44.0, 65.0, 86.0, 107.0
                        };
                        return terrace;
                    }
                    break;
                case LibNoiseModuleTypes.TranslateInput:
                    if (dictionary.ContainsKey("sourceModule") && customTG.ModuleDataDict.ContainsKey(dictionary["sourceModule"]) && customTG.ModuleDataDict[dictionary["sourceModule"]].module != null)
                    {
                        // Translation defaults to 1 on each axis, not 0. A module that gives only
                        // x='5' is shifted by 5 on x and by 1 on y and z.
                        TranslateInput translateInput = new TranslateInput(customTG.ModuleDataDict[dictionary["sourceModule"]].module, 1.0, 1.0, 1.0);
                        if (dictionary.ContainsKey("x"))
                        {
                            translateInput.X = StringParsers.ParseFloat(dictionary["x"], 0, -1, NumberStyles.Any);
                        }
                        if (dictionary.ContainsKey("y"))
                        {
                            translateInput.Y = StringParsers.ParseFloat(dictionary["y"], 0, -1, NumberStyles.Any);
                        }
                        if (dictionary.ContainsKey("z"))
                        {
                            translateInput.Z = StringParsers.ParseFloat(dictionary["z"], 0, -1, NumberStyles.Any);
                        }
                        return translateInput;
                    }
                    break;
                case LibNoiseModuleTypes.Constant:
                    {
                        // The value is 0 unless a constant property is given; no source is needed.
                        Constant constant = new Constant(0.0);
                        if (dictionary.ContainsKey("constant"))
                        {
                            constant.Value = StringParsers.ParseFloat(dictionary["constant"], 0, -1, NumberStyles.Any);
                        }
                        return constant;
                    }
                case LibNoiseModuleTypes.Billow:
                    // Generator modules need no source and take the shared values parsed above.
                    // Billow, FastBillow, FastNoise and Perlin use all five settings, the two
                    // ridged multifractal types take no persistence, and Cylinders and Spheres
                    // take only frequency.
                    return new Billow
                    {
                        Frequency = frequency,
                        Lacunarity = lacunarity,
                        NoiseQuality = noiseQuality,
                        Persistence = persistence,
                        OctaveCount = octaveCount
                    };
                case LibNoiseModuleTypes.Checkerboard:
                    // Checkerboard ignores every property.
                    return new Checkerboard();
                case LibNoiseModuleTypes.Cylinders:
                    return new Cylinders
                    {
                        Frequency = frequency
                    };
                case LibNoiseModuleTypes.FastBillow:
                    return new FastBillow
                    {
                        Frequency = frequency,
                        Lacunarity = lacunarity,
                        NoiseQuality = noiseQuality,
                        OctaveCount = octaveCount,
                        Persistence = persistence
                    };
                case LibNoiseModuleTypes.FastNoise:
                    return new FastNoise
                    {
                        Frequency = frequency,
                        Lacunarity = lacunarity,
                        NoiseQuality = noiseQuality,
                        OctaveCount = octaveCount,
                        Persistence = persistence
                    };
                case LibNoiseModuleTypes.FastRidgedMultifractal:
                    return new FastRidgedMultifractal
                    {
                        Frequency = frequency,
                        Lacunarity = lacunarity,
                        NoiseQuality = noiseQuality,
                        OctaveCount = octaveCount
                    };
                case LibNoiseModuleTypes.FastTurbulence:
                    if (dictionary.ContainsKey("sourceModule") && customTG.ModuleDataDict.ContainsKey(dictionary["sourceModule"]) && customTG.ModuleDataDict[dictionary["sourceModule"]].module != null)
                    {
                        // Turbulence needs a source and takes the shared frequency. Roughness is
                        // parsed as a float and then truncated, so '3.7' gives 3, and power is set
                        // only when given.
                        FastTurbulence fastTurbulence = new FastTurbulence(customTG.ModuleDataDict[dictionary["sourceModule"]].module);
                        fastTurbulence.Frequency = frequency;
                        if (dictionary.ContainsKey("power"))
                        {
                            fastTurbulence.Power = StringParsers.ParseFloat(dictionary["power"], 0, -1, NumberStyles.Any);
                        }
                        if (dictionary.ContainsKey("roughness"))
                        {
                            fastTurbulence.Roughness = (int)StringParsers.ParseFloat(dictionary["roughness"], 0, -1, NumberStyles.Any);
                        }
                        return fastTurbulence;
                    }
                    break;
                case LibNoiseModuleTypes.RidgedMultifractal:
                    return new RidgedMultifractal
                    {
                        Frequency = frequency,
                        Lacunarity = lacunarity,
                        NoiseQuality = noiseQuality,
                        OctaveCount = octaveCount
                    };
                case LibNoiseModuleTypes.Perlin:
                    return new LibNoise.Perlin
                    {
                        Frequency = frequency,
                        Lacunarity = lacunarity,
                        NoiseQuality = noiseQuality,
                        OctaveCount = octaveCount,
                        Persistence = persistence
                    };
                case LibNoiseModuleTypes.Spheres:
                    return new Spheres
                    {
                        Frequency = frequency
                    };
                case LibNoiseModuleTypes.Turbulence:
                    if (dictionary.ContainsKey("sourceModule") && customTG.ModuleDataDict.ContainsKey(dictionary["sourceModule"]) && customTG.ModuleDataDict[dictionary["sourceModule"]].module != null)
                    {
                        // Same handling as FastTurbulence, for the non-fast variant.
                        Turbulence turbulence = new Turbulence(customTG.ModuleDataDict[dictionary["sourceModule"]].module);
                        turbulence.Frequency = frequency;
                        if (dictionary.ContainsKey("power"))
                        {
                            turbulence.Power = StringParsers.ParseFloat(dictionary["power"], 0, -1, NumberStyles.Any);
                        }
                        if (dictionary.ContainsKey("roughness"))
                        {
                            turbulence.Roughness = (int)StringParsers.ParseFloat(dictionary["roughness"], 0, -1, NumberStyles.Any);
                        }
                        return turbulence;
                    }
                    break;
                case LibNoiseModuleTypes.Voronoi:
                    {
                        // Voronoi needs no source. Displacement keeps the class default unless
                        // given, and distanceEnabled is read in either spelling, with the
                        // camel-case key winning.
                        Voronoi voronoi = new Voronoi();
                        voronoi.Frequency = frequency;
                        if (dictionary.ContainsKey("displacement"))
                        {
                            voronoi.Displacement = StringParsers.ParseFloat(dictionary["displacement"], 0, -1, NumberStyles.Any);
                        }
                        if (dictionary.ContainsKey("distanceEnabled"))
                        {
                            voronoi.DistanceEnabled = StringParsers.ParseBool(dictionary["distanceEnabled"], 0, -1, true);
                        }
                        else if (dictionary.ContainsKey("distanceenabled"))
                        {
                            voronoi.DistanceEnabled = StringParsers.ParseBool(dictionary["distanceenabled"], 0, -1, true);
                        }
                        return voronoi;
                    }
                case LibNoiseModuleTypes.NoiseFromImage:
                    {
                        NoiseFromImage noiseFromImage = new NoiseFromImage();
                        if (dictionary.ContainsKey("metersPerPixel"))
                        {
                            noiseFromImage.MetersPerPixel = StringParsers.ParseFloat(dictionary["metersPerPixel"], 0, -1, NumberStyles.Any);
                        }
                        if (dictionary.ContainsKey("imageFile"))
                        {
                            // ImageFile is a static member, so the file set by the last
                            // NoiseFromImage module parsed applies to every instance. Without
                            // imageFile, the case breaks and returns null, even though
                            // metersPerPixel may have been set.
                            NoiseFromImage.ImageFile = dictionary["imageFile"];
                            return noiseFromImage;
                        }
                        break;
                    }
                case LibNoiseModuleTypes.BiomeIDMapper:
                    if (dictionary.ContainsKey("sourceModule") && customTG.ModuleDataDict.ContainsKey(dictionary["sourceModule"]) && customTG.ModuleDataDict[dictionary["sourceModule"]].module != null)
                    {
                        BiomeOutputMapper biomeOutputMapper = new BiomeOutputMapper(customTG.ModuleDataDict[dictionary["sourceModule"]].module);
                        biomeOutputMapper.BiomeRanges2 = new List<BiomeOutputMapper.BiomeRange>();
                        // Up to 15 mappings are read from the property pairs biomemap0 to
                        // biomemap14, and each needs both .ID and .Range. For example,
                        // biomemap2.ID='3' with biomemap2.Range='0,0.5' adds one range with ID 3.
                        // Gaps are allowed, a pair missing either half is skipped, and biomemap15
                        // is never read. The ID is parsed as a byte and cast to BiomeIDs without a
                        // membership check.
                        for (int k = 0; k < 15; k++)
                        {
                            if (dictionary.ContainsKey("biomemap" + k + ".ID") && dictionary.ContainsKey("biomemap" + k + ".Range"))
                            {
                                BiomeOutputMapper.BiomeRange biomeRange = default(BiomeOutputMapper.BiomeRange);
                                biomeRange.ID = (BiomeOutputMapper.BiomeRange.BiomeIDs)StringParsers.ParseUInt8(dictionary["biomemap" + k + ".ID"], 0, -1, NumberStyles.Integer);
                                biomeRange.Range = StringParsers.ParseVector2(dictionary["biomemap" + k + ".Range"]);
                                biomeOutputMapper.BiomeRanges2.Add(biomeRange);
                            }
                        }
                        return biomeOutputMapper;
                    }
                    break;
                case LibNoiseModuleTypes.GraphAsset:
                    {
                        NoiseFromGraph noiseFromGraph = new NoiseFromGraph();
                        // graphName is optional; without it, the module keeps NoiseFromGraph's
                        // default name.
                        if (dictionary.ContainsKey("graphName"))
                        {
                            noiseFromGraph.GraphName = dictionary["graphName"];
                        }
                        return noiseFromGraph;
                    }
                case LibNoiseModuleTypes.TerrainStamper:
                    {
                        LibNoise.NoiseFromStamp noiseFromStamp = new LibNoise.NoiseFromStamp();
                        // stampNames is split on commas with no trimming, so 'a,b' names two
                        // stamps while 'a, b' gives 'a' and ' b'.
                        if (dictionary.ContainsKey("stampNames"))
                        {
                            noiseFromStamp.StampNames = dictionary["stampNames"].Split(',');
                        }
                        if (dictionary.ContainsKey("frequency"))
                        {
                            // The stamper reads its own frequency property instead of the shared
                            // value, so without one it keeps NoiseFromStamp's default instead of
                            // 1.
                            noiseFromStamp.Frequency = StringParsers.ParseFloat(dictionary["frequency"], 0, -1, NumberStyles.Any);
                        }
                        if (dictionary.ContainsKey("rotationMin"))
                        {
                            noiseFromStamp.MinRotation = StringParsers.ParseFloat(dictionary["rotationMin"], 0, -1, NumberStyles.Any);
                        }
                        if (dictionary.ContainsKey("rotationMax"))
                        {
                            noiseFromStamp.MaxRotation = StringParsers.ParseFloat(dictionary["rotationMax"], 0, -1, NumberStyles.Any);
                        }
                        if (dictionary.ContainsKey("rotationStepAmount"))
                        {
                            noiseFromStamp.RotationStepAmount = StringParsers.ParseFloat(dictionary["rotationStepAmount"], 0, -1, NumberStyles.Any);
                        }
                        if (dictionary.ContainsKey("scaleMin"))
                        {
                            noiseFromStamp.MinScale = StringParsers.ParseFloat(dictionary["scaleMin"], 0, -1, NumberStyles.Any);
                        }
                        if (dictionary.ContainsKey("scaleMax"))
                        {
                            noiseFromStamp.MaxScale = StringParsers.ParseFloat(dictionary["scaleMax"], 0, -1, NumberStyles.Any);
                        }
                        if (dictionary.ContainsKey("offsetMin"))
                        {
                            noiseFromStamp.MinOffset = StringParsers.ParseVector2(dictionary["offsetMin"]);
                        }
                        if (dictionary.ContainsKey("offsetMax"))
                        {
                            noiseFromStamp.MaxOffset = StringParsers.ParseVector2(dictionary["offsetMax"]);
                        }
                        if (dictionary.ContainsKey("xflip"))
                        {
                            // xflip, yflip and blendMode ignore case when parsed, while
                            // upscaleType below must match exactly.
                            noiseFromStamp.XFlip = EnumUtils.Parse<LibNoise.NoiseFromStamp.FlipOption>(dictionary["xflip"], _ignoreCase: true);
                        }
                        if (dictionary.ContainsKey("yflip"))
                        {
                            noiseFromStamp.YFlip = EnumUtils.Parse<LibNoise.NoiseFromStamp.FlipOption>(dictionary["yflip"], _ignoreCase: true);
                        }
                        if (dictionary.ContainsKey("seedAdditive"))
                        {
                            noiseFromStamp.SeedAdditive = StringParsers.ParseSInt32(dictionary["seedAdditive"], 0, -1, NumberStyles.Integer);
                        }
                        if (dictionary.ContainsKey("blendMode"))
                        {
                            noiseFromStamp.BlendMode = EnumUtils.Parse<LibNoise.NoiseFromStamp.StampIntersectBlendMode>(dictionary["blendMode"], _ignoreCase: true);
                        }
                        if (dictionary.ContainsKey("minHeightMultiplier"))
                        {
                            // The height multiplier properties map onto the output multiplier
                            // fields. Like every other setting here, each is left at the class
                            // default when missing.
                            noiseFromStamp.MinOutputMultiplier = StringParsers.ParseFloat(dictionary["minHeightMultiplier"], 0, -1, NumberStyles.Any);
                        }
                        if (dictionary.ContainsKey("maxHeightMultiplier"))
                        {
                            noiseFromStamp.MaxOutputMultiplier = StringParsers.ParseFloat(dictionary["maxHeightMultiplier"], 0, -1, NumberStyles.Any);
                        }
                        if (dictionary.ContainsKey("blurRadius"))
                        {
                            noiseFromStamp.BlurRadius = StringParsers.ParseSInt32(dictionary["blurRadius"], 0, -1, NumberStyles.Integer);
                        }
                        if (dictionary.ContainsKey("upscaleType"))
                        {
                            noiseFromStamp.Upscale = EnumUtils.Parse<LibNoise.NoiseFromStamp.UpscaleStyle>(dictionary["upscaleType"], _ignoreCase: false);
                        }
                        return noiseFromStamp;
                    }
                case LibNoiseModuleTypes.BiomeStamper:
                    {
                        LibNoise.BiomeStamp biomeStamp = new LibNoise.BiomeStamp();
                        // Biome stamps start from fixed values: frequency 1, no rotation, scale
                        // and output multiplier 1, and Max blending. Of these, properties can
                        // change only the scale. seedAdditive, blurRadius and upscaleType are also
                        // read.
                        biomeStamp.Frequency = 1f;
                        biomeStamp.MinRotation = 0f;
                        biomeStamp.MaxRotation = 0f;
                        biomeStamp.RotationStepAmount = 0f;
                        biomeStamp.MinScale = 1f;
                        biomeStamp.MaxScale = 1f;
                        biomeStamp.MinOutputMultiplier = 1f;
                        biomeStamp.MaxOutputMultiplier = 1f;
                        biomeStamp.BlendMode = LibNoise.NoiseFromStamp.StampIntersectBlendMode.Max;
                        if (dictionary.ContainsKey("seedAdditive"))
                        {
                            biomeStamp.SeedAdditive = StringParsers.ParseSInt32(dictionary["seedAdditive"], 0, -1, NumberStyles.Integer);
                        }
                        if (dictionary.ContainsKey("blurRadius"))
                        {
                            biomeStamp.BlurRadius = StringParsers.ParseSInt32(dictionary["blurRadius"], 0, -1, NumberStyles.Integer);
                        }
                        if (dictionary.ContainsKey("upscaleType"))
                        {
                            biomeStamp.Upscale = EnumUtils.Parse<LibNoise.NoiseFromStamp.UpscaleStyle>(dictionary["upscaleType"], _ignoreCase: false);
                        }
                        if (dictionary.ContainsKey("scale"))
                        {
                            // One scale property sets both bounds, so scale='2' gives MinScale and
                            // MaxScale of 2, and the minimum and maximum are always equal.
                            biomeStamp.MinScale = StringParsers.ParseFloat(dictionary["scale"], 0, -1, NumberStyles.Any);
                            biomeStamp.MaxScale = biomeStamp.MinScale;
                        }
                        return biomeStamp;
                    }
            }
            // Reached by every break above and by any module type that the switch does not list.
            return null;
        }
    }
}
