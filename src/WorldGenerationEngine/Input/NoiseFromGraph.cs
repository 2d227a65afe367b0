/*
 * Adapts a node-based terrain rule graph to the LibNoise IModule interface. LoadGraphAsset finds
 * the graph, by name from Resources or else from the RWGTerrainRuleGraph singleton. SetSeed loads
 * it if needed, pushes the seed into the SeedInputNode singleton and refreshes the graph. GetValue
 * then samples the GenerationManagerOutputNode singleton, not the graph field.
 */
using LibNoise;
using UnityEngine;
using WorldGenerationEngine;

namespace WorldGenerationEngine.Input
{
    public class NoiseFromGraph : IModule
    {
        public int Seed = 0;
        public string GraphName;
        
        private RWGTerrainRuleGraph graph = null;

        public void LoadGraphAsset()
        {
            if(GraphName != null && GraphName != string.Empty)
            {
                if (!ThreadManager.IsMainThread())
                { 
                    // Off the main thread the load is only queued, so graph is still null when the
                    // check below runs and UpdateValues is skipped for this call.
                    ThreadManager.AddSingleTaskMainThread("silent_tmp_hmRead", _ => {
                        graph = Resources.Load("Resources/TerrainGraphs/"+GraphName) as RWGTerrainRuleGraph;
                    }, null);
                }
                else
                {
                    graph = Resources.Load("Resources/TerrainGraphs/" + GraphName) as RWGTerrainRuleGraph;
                }
            }
            else if(RWGTerrainRuleGraph.Instance != null)
            {
                graph = RWGTerrainRuleGraph.Instance;
            }

            if (graph != null)
            {
                graph.UpdateValues();
            }
        }

        public void SetSeed(int _seed)
        {
            Seed = _seed;
            
            if (graph == null)
            {
                LoadGraphAsset();
            }

            // The seed goes to the static SeedInputNode.Instance, so it is shared by every
            // NoiseFromGraph instead of being kept per instance.
            if(SeedInputNode.Instance != null)
            {
                SeedInputNode.Instance.Seed = null;
                SeedInputNode.Instance.Output = _seed;
                SeedInputNode.Instance.TriggerUpdate();
            }

            if (graph != null)
            {
                graph.UpdateValues();
            }
        }

        public double GetValue(double x, double y, double z)
        {
            // Double coordinates are narrowed to float, and with no output node every sample is 0.
            if(GenerationManagerOutputNode.Instance != null)
                return GenerationManagerOutputNode.Instance.GetValue((float)x, (float)y, (float)z);
            
            return 0;
        }
    }
}
