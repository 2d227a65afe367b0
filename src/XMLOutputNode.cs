using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using XNode;

/// <summary>
/// Exports its input's module graph as a terrain generator in the form RulesFromXml reads:
/// every module once (inputs first), then the output line naming the input module.
/// </summary>
[CreateNodeMenu("Previewers/XML Output")]
public class XMLOutputNode : BaseRWGNode
{
    [Input(ShowBackingValue.Never, ConnectionType.Override)]
    public BaseLibNoiseModuleNode Input;

    public string FileName = "TGN_Output";

    // Instance IDs of the modules written in the current export.
    public static HashSet<int> AlreadyProcessed = new HashSet<int>();

    public override void UpdateValues()
    {
        foreach (NodePort port in Inputs)
        {
            if (port.Connection != null && port.fieldName == "Input")
            {
                Input = port.Connection.node as BaseLibNoiseModuleNode;
            }
        }
    }

    [ContextMenu("Export XML")]
    public string ExportXML()
    {
        UpdateValues();
        if (Input == null)
        {
            Log.Warning("XML Output has no input, nothing exported");
            return null;
        }
        RWGTerrainRuleGraph ruleGraph = graph as RWGTerrainRuleGraph;
        AlreadyProcessed.Clear();
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("<rwgmixer>");
        sb.AppendLine("<terrain_generators>");
        sb.AppendLine($"<terrain_generator name=\"{ruleGraph.Name}\" base_height=\"{ruleGraph.BaseHeight}\" water_level=\"{ruleGraph.WaterLevel}\">");
        Input.WriteXML(sb);
        sb.AppendLine($"<output module=\"{Input.name + Input.GetInstanceID()}\"/>");
        sb.AppendLine("</terrain_generator>");
        sb.AppendLine("</terrain_generators>");
        sb.AppendLine("</rwgmixer>");
        string path = Utils.GetApplicationScratchPath() + "/" + FileName + ".xml";
        File.WriteAllText(path, sb.ToString());
        Log.Out("Wrote " + path);
        return path;
    }
}
