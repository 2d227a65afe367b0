/*
 * Combines two upstream generators through LibNoise SmallerOutput, listed under Min in the node
 * menu. UpdateValues collects both connected sources and builds or rewires the module only when
 * both yield generators. WriteXML writes both sources, then this module with references to them.
 */
using LibNoise;
using LibNoise.Modifiers;

using System.Text;

using UnityEngine;

using XNode;

[CreateNodeMenu("Modules/Modifiers/Min")]
public class SmallerOutputModifierNode : BaseLibNoiseModuleNode
{
    [Input(ShowBackingValue.Never)] public BaseLibNoiseModuleNode SourceModule1;
    [Input(ShowBackingValue.Never)] public BaseLibNoiseModuleNode SourceModule2;

    /// <summary>
    /// Refreshes before returning, so downstream callers get a module wired to the current sources,
    /// or the previous module if a source is missing.
    /// </summary>
    public override IModule GetGenerator()
    {
        UpdateValues();
        return module;
    }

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
                // Fields are set only from connected ports, so an unplugged input keeps its last
                // node.
                if (port.fieldName == "SourceModule1") SourceModule1 = port.Connection.node as BaseLibNoiseModuleNode;
                else if (port.fieldName == "SourceModule2") SourceModule2 = port.Connection.node as BaseLibNoiseModuleNode;
            }
        }
        // If either source is missing, the refresh stops before the module is touched.
        if (SourceModule1 == null || SourceModule1.GetGenerator() == null) return;
        if (SourceModule2 == null || SourceModule2.GetGenerator() == null) return;

        if (module == null)
            module = new SmallerOutput(SourceModule1.GetGenerator(), SourceModule2.GetGenerator());
        else
        {
            (module as SmallerOutput).SourceModule1 = SourceModule1.GetGenerator();
            (module as SmallerOutput).SourceModule2 = SourceModule2.GetGenerator();
        }
    }

    public override StringBuilder WriteXML(StringBuilder _sb)
    {
        // Export needs both sources; otherwise nothing is written for this node or its inputs.
        if (SourceModule1 == null) return _sb;
        if (SourceModule2 == null) return _sb;
        // SourceModule1 is written before SourceModule2, and both come before this element.
        SourceModule1.WriteXML(_sb);
        SourceModule2.WriteXML(_sb);

        if (!XMLOutputNode.AlreadyProcessed.Contains(GetInstanceID()))
        {
            _sb.AppendLine(string.Format("<module name=\"{0}\" type=\"{1}\">", name + GetInstanceID(), LibNoiseModuleTypes.SmallerOutput));
            _sb.AppendLine(string.Format("   <property name=\"sourceModule1\" value=\"{0}\"/>", SourceModule1.name + SourceModule1.GetInstanceID()));
            _sb.AppendLine(string.Format("   <property name=\"sourceModule2\" value=\"{0}\"/>", SourceModule2.name + SourceModule2.GetInstanceID()));
            _sb.AppendLine(string.Format("</module>"));
            XMLOutputNode.AlreadyProcessed.Add(GetInstanceID());
        }

        return _sb;
    }
}
