/*
 * Wraps a LibNoise Multiply module over two source modules. UpdateValues caches the connected
 * nodes and waits until both have generators. It then constructs Multiply with them on the first
 * pass and reassigns its sources on later passes. GetGenerator reruns that refresh before
 * returning, so each pull refreshes the upstream chain.
 */
using LibNoise;
using LibNoise.Modifiers;
using System;
using UnityEngine;
using XNode;

[CreateNodeMenu("Modules/Modifiers/Multiply")]
public class MultiplyModifierNode : BaseLibNoiseModuleNode
{
    [Input(ShowBackingValue.Never, ConnectionType.Override)]
    public BaseLibNoiseModuleNode SourceModule1;

    [Input(ShowBackingValue.Never, ConnectionType.Override)]
    public BaseLibNoiseModuleNode SourceModule2;

    public override IModule GetGenerator()
    {
        UpdateValues();
        return module;
    }

    /// <summary>
    /// The base call runs UpdateValues on this node and on every downstream node through
    /// TriggerUpdate, and then this line runs it once more.
    /// </summary>
    public override void OnCreateConnection(NodePort from, NodePort to)
    {
        base.OnCreateConnection(from, to);
        UpdateValues();
    }

    public override void UpdateValues()
    {
        foreach (NodePort port in Inputs)
        {
            if (port.Connection != null)
            {
                if (port.fieldName == "SourceModule1")
                {
                    SourceModule1 = port.Connection.node as BaseLibNoiseModuleNode;
                    continue;
                }

                if (port.fieldName == "SourceModule2")
                {
                    SourceModule2 = port.Connection.node as BaseLibNoiseModuleNode;
                    continue;
                }
            }
        }

        if (SourceModule1 == null || SourceModule1.GetGenerator() == null)
            return;
        if (SourceModule2 == null || SourceModule2.GetGenerator() == null)
            return;

        // The first pass hands the sources to the constructor and returns, so the reassignments
        // below run only on later passes.
        if (module == null)
        {
            module = new Multiply(SourceModule1.GetGenerator(), SourceModule2.GetGenerator());
            return;
        }
        (module as Multiply).SourceModule1 = SourceModule1.GetGenerator();
        (module as Multiply).SourceModule2 = SourceModule2.GetGenerator();
    }

    public override System.Text.StringBuilder WriteXML(System.Text.StringBuilder _sb)
    {
        // With either source missing, nothing is written, neither the source that is present nor
        // this node.
        if (SourceModule1 == null)
            return _sb;

        if (SourceModule2 == null)
            return _sb;

        SourceModule1.WriteXML(_sb);
        SourceModule2.WriteXML(_sb);

        if (!XMLOutputNode.AlreadyProcessed.Contains(GetInstanceID()))
        {
            // Names combine the node name and instance ID, e.g. Multiply and 77 give Multiply77.
            _sb.AppendLine($"<module name=\"{name + GetInstanceID()}\" type=\"{LibNoiseModuleTypes.Multiply}\">");
            _sb.AppendLine($"   <property name=\"sourceModule1\" value=\"{SourceModule1.name + SourceModule1.GetInstanceID()}\"/>");
            _sb.AppendLine($"   <property name=\"sourceModule2\" value=\"{SourceModule2.name + SourceModule2.GetInstanceID()}\"/>");
            _sb.AppendLine($"</module>");

            XMLOutputNode.AlreadyProcessed.Add(GetInstanceID());
        }
        return _sb;
    }
}
