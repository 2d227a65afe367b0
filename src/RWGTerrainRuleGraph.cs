/*
 * Node graph asset holding terrain settings. It tracks the most recently constructed graph as
 * Instance and loads or unloads stamps through Init and Cleanup. Its editor menu commands either
 * refresh every generator node, or reload stamps and refresh only the stamp-based nodes.
 */
using System.Text;
using UnityEngine;
using XNode;

[CreateAssetMenu]
public class RWGTerrainRuleGraph : NodeGraph
{
	[SerializeField]
	public string Name = "";
	[SerializeField]
	public string Tags;
	[SerializeField]
	public int WaterLevel = 17;
	[SerializeField]
	public int BaseHeight;

	/// <summary>
	/// Holds the most recently constructed graph; an older graph's finalizer leaves it as it is.
	/// </summary>
	public static RWGTerrainRuleGraph Instance { get; private set; }

	/// <summary>
	/// Each construction makes this graph the current Instance.
	/// </summary>
	private RWGTerrainRuleGraph()
	{
		Instance = this;
	}

	~RWGTerrainRuleGraph()
	{
		if (ReferenceEquals(Instance, this))
		{
			Instance = null;
		}
	}

	public void Init()
	{
		LibNoise.StampManager.LoadStamps();
	}

	public void Cleanup()
	{
		LibNoise.StampManager.UnloadStamps();
	}

	[ContextMenu("Update All Nodes")]
	public void UpdateValues()
	{
		PreviewNodeSmall.ProcessingPreview = null;
		foreach (Node node in nodes)
		{
			if (node is BaseRWGNode baseRWGNode)
			{
				baseRWGNode.TriggerUpdate();
			}
		}
	}

	[ContextMenu("Reload Stamps")]
	public void ReloadStamps()
	{
		PreviewNodeSmall.ProcessingPreview = null;
		// Stamps load before any stamp node is reset, so rebuilt nodes read the new set.
		LibNoise.StampManager.LoadStamps();
		foreach (Node node in nodes)
		{
			if (node is NoiseFromStampNode noiseFromStampNode)
			{
				noiseFromStampNode.Reset();
				noiseFromStampNode.TriggerUpdate();
			}
		}
	}

	private void ExportXML()
	{
		new StringBuilder().AppendLine($"<terrain_generator name=\"{name}\" base_height=\"{BaseHeight}\" water_level=\"{WaterLevel}\">");
	}
}
