/*
 * Routes up to four upstream generators into the R, G, B and A channels of a LibNoise SplatMapper
 * and exports it as a SplatMapper module. Unlike the other modifier nodes, one connected channel
 * is enough. UpdateValues builds the mapper and assigns only the channels that have a node, and
 * WriteXML writes only those sources and properties.
 */
using LibNoise;
using LibNoise.Modifiers;

using System.Text;

using UnityEngine;
using UnityEngine.UI;

using WorldGenerationEngine.Input;

using XNode;

[CreateNodeMenu("Modules/Modifiers/Splat Mapper")]
public class SplatMapperNode : BaseLibNoiseModuleNode
{
    /// <summary>
    /// There is one input per channel. A channel left unconnected stays null and is skipped in both
    /// the update and the export.
    /// </summary>
    [Input(ShowBackingValue.Never)] public BaseLibNoiseModuleNode SourceModuleR;
    [Input(ShowBackingValue.Never)] public BaseLibNoiseModuleNode SourceModuleG;
    [Input(ShowBackingValue.Never)] public BaseLibNoiseModuleNode SourceModuleB;
    [Input(ShowBackingValue.Never)] public BaseLibNoiseModuleNode SourceModuleA;

    public override void OnCreateConnection(NodePort from, NodePort to)
    {
        base.OnCreateConnection(from, to);
        UpdateValues();
    }

    public override void UpdateValues()
    {
        foreach (var port in Inputs)
        {
            if (port.Connection != null)
            {
                // Each port name maps to one channel field; a disconnected port keeps whatever
                // node the field last held.
                if (port.fieldName == "SourceModuleR") SourceModuleR = port.Connection.node as BaseLibNoiseModuleNode;
                else if (port.fieldName == "SourceModuleG") SourceModuleG = port.Connection.node as BaseLibNoiseModuleNode;
                else if (port.fieldName == "SourceModuleB") SourceModuleB = port.Connection.node as BaseLibNoiseModuleNode;
                else if (port.fieldName == "SourceModuleA") SourceModuleA = port.Connection.node as BaseLibNoiseModuleNode;
            }
        }
        // Returns only when all four channels are empty; if any one is set, the mapper is built.
        if (SourceModuleR == null && SourceModuleG == null && SourceModuleB == null && SourceModuleA == null) return;

        if (module == null)
            module = new SplatMapper();
        // A null channel is skipped rather than cleared, so a channel assigned on an earlier
        // refresh stays on the mapper. A set channel receives its node's GetGenerator result as it
        // is.
        if (SourceModuleR != null)
            (module as SplatMapper).SourceModuleR = SourceModuleR.GetGenerator();
        if (SourceModuleG != null)
            (module as SplatMapper).SourceModuleG = SourceModuleG.GetGenerator();
        if (SourceModuleB != null)
            (module as SplatMapper).SourceModuleB = SourceModuleB.GetGenerator();
        if (SourceModuleA != null)
            (module as SplatMapper).SourceModuleA = SourceModuleA.GetGenerator();
    }

    public override StringBuilder WriteXML(StringBuilder _sb)
    {
        // Uses the same all-empty test as UpdateValues, so an unwired mapper writes nothing.
        if (SourceModuleR == null && SourceModuleG == null && SourceModuleB == null && SourceModuleA == null) return _sb;
        // Connected channels are written in R, G, B, A order ahead of this element, so each
        // reference points to a module written earlier.
        if (SourceModuleR != null) SourceModuleR.WriteXML(_sb);
        if (SourceModuleG != null) SourceModuleG.WriteXML(_sb);
        if (SourceModuleB != null) SourceModuleB.WriteXML(_sb);
        if (SourceModuleA != null) SourceModuleA.WriteXML(_sb);

        if (!XMLOutputNode.AlreadyProcessed.Contains(GetInstanceID()))
        {
            _sb.AppendLine(string.Format("<module name=\"{0}\" type=\"{1}\">", name + GetInstanceID(), LibNoiseModuleTypes.SplatMapper));
            // Each channel is written under its own property name, so a missing channel leaves the
            // others in their slots.
            if (SourceModuleR != null)
                _sb.AppendLine(string.Format("   <property name=\"sourceModuleR\" value=\"{0}\"/>", SourceModuleR.name + SourceModuleR.GetInstanceID()));
            if (SourceModuleG != null)
                _sb.AppendLine(string.Format("   <property name=\"sourceModuleG\" value=\"{0}\"/>", SourceModuleG.name + SourceModuleG.GetInstanceID()));
            if (SourceModuleB != null)
                _sb.AppendLine(string.Format("   <property name=\"sourceModuleB\" value=\"{0}\"/>", SourceModuleB.name + SourceModuleB.GetInstanceID()));
            if (SourceModuleA != null)
                _sb.AppendLine(string.Format("   <property name=\"sourceModuleA\" value=\"{0}\"/>", SourceModuleA.name + SourceModuleA.GetInstanceID()));
            _sb.AppendLine(string.Format("</module>"));
            XMLOutputNode.AlreadyProcessed.Add(GetInstanceID());
        }

        return _sb;
    }
}
