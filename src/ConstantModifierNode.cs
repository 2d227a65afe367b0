/*
 * Wraps a LibNoise Constant module that holds Value, in a node with no inputs. GetGenerator
 * refreshes the module on each call, and WriteXML writes one element unless its ID is already in
 * XMLOutputNode.AlreadyProcessed.
 */
using LibNoise;
using LibNoise.Modifiers;
using System;
using XNode;

[CreateNodeMenu("Modules/Modifiers/Constant")]
public class ConstantModifierNode : BaseLibNoiseModuleNode
{
    public float Value;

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

    /// <summary>
    /// With no inputs to wait for, the module is created on the first call and Value is copied in
    /// every time, so GetGenerator never returns null.
    /// </summary>
    public override void UpdateValues()
    {
        if (module == null)
            module = new Constant(Value);
        (module as Constant).Value = Value;
    }

    public override System.Text.StringBuilder WriteXML(System.Text.StringBuilder _sb)
    {
        if (!XMLOutputNode.AlreadyProcessed.Contains(GetInstanceID()))
        {
            _sb.AppendLine($"<module name=\"{name + GetInstanceID()}\" type=\"{LibNoiseModuleTypes.Constant}\">");
            _sb.AppendLine($"   <property name=\"constant\" value=\"{Value.ToCultureInvariantString()}\"/>");
            _sb.AppendLine($"</module>");

            XMLOutputNode.AlreadyProcessed.Add(GetInstanceID());
        }
        return _sb;
    }
}
