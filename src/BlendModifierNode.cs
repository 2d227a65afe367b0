/*
 * Drives a Blender module from three inputs, a control module and two source modules, plus the
 * bounds and SmoothStep flag from the inspector. UpdateValues caches the connected nodes and
 * returns early until all three have generators. It then creates the Blender once and pushes every
 * input and setting into it on each pass. GetGenerator reruns that refresh, and WriteXML writes
 * the three inputs before this node's own element.
 */
using LibNoise;
using System;
using UnityEngine;
using XNode;

[CreateNodeMenu("Modules/Modifiers/Blend")]
public class BlendModifierNode : BaseLibNoiseModuleNode
{
    [Input(ShowBackingValue.Always, ConnectionType.Override), Tooltip("Module to get value from if control module value is out of bounds.")]
    public BaseLibNoiseModuleNode LowerBoundModule;

    [Input(ShowBackingValue.Always, ConnectionType.Override), Tooltip("Module to get value from if control module value is in bounds.")]
    public BaseLibNoiseModuleNode UpperBoundModule;

    [Input(ShowBackingValue.Always, ConnectionType.Override), Tooltip("Module that the upper and lower bounds are checked against.")]
    public BaseLibNoiseModuleNode ControlModule;
    /// <summary>
    /// These are passed to the Blender unchanged on each update; nothing here checks that
    /// LowerBound is not above UpperBound.
    /// </summary>
    public float LowerBound = 0f;
    public float UpperBound = 1f;

    public bool SmoothStep = false;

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
        // A port with no connection leaves its field as it was.
        foreach (NodePort port in Inputs)
        {
            if (port.Connection != null)
            {
                if (port.fieldName == "LowerBoundModule")
                {
                    LowerBoundModule = port.Connection.node as BaseLibNoiseModuleNode;
                    continue;
                }

                if (port.fieldName == "UpperBoundModule")
                {
                    UpperBoundModule = port.Connection.node as BaseLibNoiseModuleNode;
                    continue;
                }

                if (port.fieldName == "ControlModule")
                {
                    ControlModule = port.Connection.node as BaseLibNoiseModuleNode;
                    continue;
                }
            }
        }

        if (LowerBoundModule == null || LowerBoundModule.GetGenerator() == null)
            return;

        if (UpperBoundModule == null || UpperBoundModule.GetGenerator() == null)
            return;

        if (ControlModule == null || ControlModule.GetGenerator() == null)
            return;

        // The Blender is built with no arguments and every property is set afterwards, so the
        // first pass and later passes take the same path.
        if (module == null)
            module = new Blender();

        (module as Blender).ControlModule = ControlModule.GetGenerator();
        (module as Blender).SourceModuleLower = LowerBoundModule.GetGenerator();
        (module as Blender).SourceModuleUpper = UpperBoundModule.GetGenerator();
        (module as Blender).LowerBound = LowerBound;
        (module as Blender).UpperBound = UpperBound;
        (module as Blender).SmoothStep = SmoothStep;
    }

    /// <summary>
    /// Returns the same fixed string for every node of this type.
    /// </summary>
    public override string GetTooltip()
    {
        return "Testing Tooltip";
    }

    /// <summary>
    /// If any of the three inputs is null, nothing is written, not even the inputs that are set.
    /// </summary>
    public override System.Text.StringBuilder WriteXML(System.Text.StringBuilder _sb)
    {
        if (ControlModule == null)
            return _sb;

        if (LowerBoundModule == null)
            return _sb;

        if (UpperBoundModule == null)
            return _sb;

        ControlModule.WriteXML(_sb);
        LowerBoundModule.WriteXML(_sb);
        UpperBoundModule.WriteXML(_sb);

        // The lower and upper bound modules are written as sourceModule1 and sourceModule2. The
        // shared AlreadyProcessed set makes a node reached through several inputs appear only
        // once.
        if (!XMLOutputNode.AlreadyProcessed.Contains(GetInstanceID()))
        {
            _sb.AppendLine($"<module name=\"{name + GetInstanceID()}\" type=\"{LibNoiseModuleTypes.Blend}\">");
            _sb.AppendLine($"   <property name=\"controlModule\" value=\"{ControlModule.name + ControlModule.GetInstanceID()}\"/>");
            _sb.AppendLine($"   <property name=\"sourceModule1\" value=\"{LowerBoundModule.name + LowerBoundModule.GetInstanceID()}\"/>");
            _sb.AppendLine($"   <property name=\"sourceModule2\" value=\"{UpperBoundModule.name + UpperBoundModule.GetInstanceID()}\"/>");
            _sb.AppendLine($"   <property name=\"lowerBound\" value=\"{LowerBound.ToCultureInvariantString()}\"/>");
            _sb.AppendLine($"   <property name=\"upperBound\" value=\"{UpperBound.ToCultureInvariantString()}\"/>");
            // bool.ToString gives True or False.
            _sb.AppendLine($"   <property name=\"smoothStep\" value=\"{SmoothStep.ToString()}\"/>");
            _sb.AppendLine($"</module>");

            XMLOutputNode.AlreadyProcessed.Add(GetInstanceID());
        }
        return _sb;
    }

}
