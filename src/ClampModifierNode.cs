/*
 * Clamps a single source module with a ClampOutput module. UpdateValues caches the connected
 * source, then builds the ClampOutput or rewires it and reapplies the bounds on each pass.
 * WriteXML writes the source first, then one element that holds both bounds.
 */
using LibNoise;
using LibNoise.Modifiers;
using System;
using UnityEngine;
using XNode;


[CreateNodeMenu("Modules/Modifiers/Clamp")]
public class ClampModifierNode : BaseLibNoiseModuleNode
{
    [Input(ShowBackingValue.Never, ConnectionType.Override)]
    public BaseLibNoiseModuleNode SourceModule;
    public float LowerBound = 0f;
    public float UpperBound = 1f;

    /// <summary>
    /// GetGenerator is not overridden, so the module refreshes only through this call or through an
    /// update reaching UpdateValues.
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
                if (port.fieldName == "SourceModule")
                    SourceModule = port.Connection.node as BaseLibNoiseModuleNode;
        }
        if (SourceModule == null || SourceModule.GetGenerator() == null)
            return;

        // SetBounds runs after both branches, so edits to the bounds apply on the next update even
        // when the module already exists.
        if (module == null)
            module = new ClampOutput(SourceModule.GetGenerator());
        else
            (module as ClampOutput).SourceModule = SourceModule.GetGenerator();

        (module as ClampOutput).SetBounds(LowerBound, UpperBound);
    }

    public override System.Text.StringBuilder WriteXML(System.Text.StringBuilder _sb)
    {
        if (SourceModule == null)
            return _sb;

        SourceModule.WriteXML(_sb);

        if (!XMLOutputNode.AlreadyProcessed.Contains(GetInstanceID()))
        {
            _sb.AppendLine($"<module name=\"{name + GetInstanceID()}\" type=\"{LibNoiseModuleTypes.ClampOutput}\">");
            _sb.AppendLine($"   <property name=\"sourceModule\" value=\"{SourceModule.name + SourceModule.GetInstanceID()}\"/>");
            // Both bounds share one property, lower first, joined by a comma.
            _sb.AppendLine($"   <property name=\"bounds\" value=\"{LowerBound.ToCultureInvariantString()},{UpperBound.ToCultureInvariantString()}\"/>");
            _sb.AppendLine($"</module>");

            XMLOutputNode.AlreadyProcessed.Add(GetInstanceID());
        }
        return _sb;
    }
}
