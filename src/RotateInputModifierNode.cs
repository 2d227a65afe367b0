/*
 * Wraps a LibNoise RotateInput module around one source, with rotation angles taken from the x, y
 * and z of the Angle vector. UpdateValues caches the connected source and waits for its generator.
 * It then creates the module with the angles, or updates its source and angles. GetGenerator
 * reruns that refresh before returning.
 */
using LibNoise;
using LibNoise.Modifiers;
using System;
using UnityEngine;
using XNode;

[CreateNodeMenu("Modules/Modifiers/Rotate")]
// Rotates the input value around the origin before returning the output 
public class RotateInputModifierNode : BaseLibNoiseModuleNode
{
    [Input(ShowBackingValue.Never, ConnectionType.Override)]
    public BaseLibNoiseModuleNode SourceModule;
    /// <summary>
    /// The components go in order to the x, y and z angle arguments, and to the xAngle, yAngle and
    /// zAngle properties.
    /// </summary>
    public Vector3 Angle = Vector3.zero;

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
            if (port.Connection != null)
                if (port.fieldName == "SourceModule")
                    SourceModule = port.Connection.node as BaseLibNoiseModuleNode;
        }
        if (SourceModule == null || SourceModule.GetGenerator() == null)
            return;

        // On the first pass the angles go to the constructor and the method returns. Later passes
        // call SetAngles, so edits to Angle take effect.
        if (module == null)
        {
            module = new RotateInput(SourceModule.GetGenerator(), Angle.x, Angle.y, Angle.z);
            return;
        }

        (module as RotateInput).SourceModule = SourceModule.GetGenerator();
        (module as RotateInput).SetAngles(Angle.x, Angle.y, Angle.z);
    }

    public override System.Text.StringBuilder WriteXML(System.Text.StringBuilder _sb)
    {
        // With no source, nothing is written.
        if (SourceModule == null)
            return _sb;

        SourceModule.WriteXML(_sb);

        if (!XMLOutputNode.AlreadyProcessed.Contains(GetInstanceID()))
        {
            _sb.AppendLine($"<module name=\"{name + GetInstanceID()}\" type=\"{LibNoiseModuleTypes.RotateInput}\">");
            _sb.AppendLine($"   <property name=\"sourceModule\" value=\"{SourceModule.name + SourceModule.GetInstanceID()}\"/>");
            _sb.AppendLine($"   <property name=\"xAngle\" value=\"{Angle.x.ToCultureInvariantString()}\"/>");
            _sb.AppendLine($"   <property name=\"yAngle\" value=\"{Angle.y.ToCultureInvariantString()}\"/>");
            _sb.AppendLine($"   <property name=\"zAngle\" value=\"{Angle.z.ToCultureInvariantString()}\"/>");
            _sb.AppendLine($"</module>");

            XMLOutputNode.AlreadyProcessed.Add(GetInstanceID());
        }
        return _sb;
    }
}
