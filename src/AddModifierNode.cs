/*
 * Wraps a LibNoise Add module as a graph node with two inputs. UpdateValues reads the connected
 * nodes from the input ports into SourceModule1 and SourceModule2, asks each one for its
 * generator, and then builds or rewires the cached module. GetGenerator reruns that refresh before
 * returning, so pulling from downstream refreshes the whole upstream chain. WriteXML writes both
 * sources before this node's own element.
 */
using LibNoise;
using LibNoise.Modifiers;
using System;
using UnityEngine;
using XNode;

[CreateNodeMenu("Modules/Modifiers/Add")]
public class AddModifierNode : BaseLibNoiseModuleNode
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

    public override void OnCreateConnection(NodePort from, NodePort to)
    {
        base.OnCreateConnection(from, to);
        UpdateValues();
    }

    public override void UpdateValues()
    {
        foreach (NodePort port in Inputs)
        {
            // Only connected ports assign their field, so a port with no connection leaves its
            // field as it was.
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

        // If either source is missing or has no generator yet, the module stays as it was,
        // possibly null, and GetGenerator returns that.
        if (SourceModule1 == null || SourceModule1.GetGenerator() == null)
            return;
        if (SourceModule2 == null || SourceModule2.GetGenerator() == null)
            return;

        if (module == null)
        {
            module = new Add(SourceModule1.GetGenerator(), SourceModule2.GetGenerator());
            return;
        }
        (module as Add).SourceModule1 = SourceModule1.GetGenerator();
        (module as Add).SourceModule2 = SourceModule2.GetGenerator();
    }

    public override System.Text.StringBuilder WriteXML(System.Text.StringBuilder _sb)
    {
        if (SourceModule1 == null)
            return _sb;

        if (SourceModule2 == null)
            return _sb;

        SourceModule1.WriteXML(_sb);
        SourceModule2.WriteXML(_sb);

        if (!XMLOutputNode.AlreadyProcessed.Contains(GetInstanceID()))
        {
            // The module name is the node name followed by its instance ID, e.g. name Add with ID
            // 512 gives Add512. Property values use the same form, so the references match the
            // sources' own module names.
            _sb.AppendLine($"<module name=\"{name + GetInstanceID()}\" type=\"{LibNoiseModuleTypes.Add}\">");
            _sb.AppendLine($"   <property name=\"sourceModule1\" value=\"{SourceModule1.name + SourceModule1.GetInstanceID()}\"/>");
            _sb.AppendLine($"   <property name=\"sourceModule2\" value=\"{SourceModule2.name + SourceModule2.GetInstanceID()}\"/>");
            _sb.AppendLine($"</module>");

            XMLOutputNode.AlreadyProcessed.Add(GetInstanceID());
        }
        return _sb;
    }
}
