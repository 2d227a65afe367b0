/*
 * Runs an ordered list of grid rules, with each phase method passing the same array to every rule
 * in insertion order. The constructor registers the growing rule before the smoothing rule with
 * one seed, so callers should invoke Init, PreProcess, Process and PostProcess in that order: Init
 * clears the grid and places seeds, PreProcess grows and fills the regions, and Process smooths
 * them.
 */
using System.Collections.Generic;
using UnityEngine;
using WorldGenerationEngine.Utils;
namespace WorldGenerationEngine
{
    public class RuleBasedSocketDataGenerator
    {
        private List<CellularAutomataRuleset> Rulesets;

        public RuleBasedSocketDataGenerator(int _seed)
        {
            Rulesets = new List<CellularAutomataRuleset>();
            AddRule(new BiomeRuleGrowBiomes(_seed));
            AddRule(new CellularAutomataBiomeRule(_seed));
        }

        public void Init(byte[,] dataArray)
        {
            for (int i = 0; i < Rulesets.Count; i++)
            {
                Rulesets[i].Init(dataArray);
            }
        }

        public void PreProcess(byte[,] dataArray)
        {
            for (int i = 0; i < Rulesets.Count; i++)
            {
                Rulesets[i].PreProcess(dataArray);
            }
        }

        public void Process(byte[,] dataArray)
        {
            for (int i = 0; i < Rulesets.Count; i++)
            {
                Rulesets[i].Process(dataArray);
            }
        }

        public void PostProcess(byte[,] dataArray)
        {
            for (int i = 0; i < Rulesets.Count; i++)
            {
                Rulesets[i].PostProcess(dataArray);
            }
        }

        public void AddRule(CellularAutomataRuleset _rule)
        {
            // An instance already in the list is not added again, so it cannot run twice in one
            // phase.
            if (Rulesets.Contains(_rule))
            {
                return;
            }
            Rulesets.Add(_rule);
        }

        public void RemoveRule(CellularAutomataRuleset _rule)
        {
            if (Rulesets.Contains(_rule))
            {
                Rulesets.Remove(_rule);
            }
        }

        public void ClearRules()
        {
            Rulesets.Clear();
        }
    }
}
