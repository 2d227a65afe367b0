/*
 * Feeds one upstream generator into a LibNoise SlopeMapper and writes it as a SlopeMapper module
 * that refers to that source. UpdateValues creates the mapper on first use and reassigns its
 * source on every refresh. The node adds no settings of its own.
 */
using LibNoise;
using LibNoise.Modifiers;

using System.Text;

using UnityEngine;
using UnityEngine.UI;

using WorldGenerationEngine.Input;

using XNode;

[CreateNodeMenu("Modules/Modifiers/Slope Mapper")]
public class SlopeNode : BaseLibNoiseModuleNode
{
    /// <summary>
    /// This field is only assigned from a connected port in UpdateValues, so disconnecting leaves
    /// the last node here.
    /// </summary>
    [Input(ShowBackingValue.Never)] public BaseLibNoiseModuleNode SourceModule;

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
                if (port.fieldName == "SourceModule") SourceModule = port.Connection.node as BaseLibNoiseModuleNode;
        }
        if (SourceModule == null || SourceModule.GetGenerator() == null) return;

        // Unlike the constructor-based nodes, the mapper is built empty and its source is set
        // afterwards, both on the first refresh and on later ones.
        if (module == null)
            module = new SlopeMapper();
        (module as SlopeMapper).SourceModule = SourceModule.GetGenerator();
    }

    public override StringBuilder WriteXML(StringBuilder _sb)
    {
        if (SourceModule == null) return _sb;
        SourceModule.WriteXML(_sb);

        if (!XMLOutputNode.AlreadyProcessed.Contains(GetInstanceID()))
        {
            _sb.AppendLine(string.Format("<module name=\"{0}\" type=\"{1}\">", name + GetInstanceID(), LibNoiseModuleTypes.SlopeMapper));
            _sb.AppendLine(string.Format("   <property name=\"sourceModule\" value=\"{0}\"/>", SourceModule.name + SourceModule.GetInstanceID()));
            _sb.AppendLine(string.Format("</module>"));
            XMLOutputNode.AlreadyProcessed.Add(GetInstanceID());
        }

        return _sb;
    }
}
