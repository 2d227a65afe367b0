/*
 * Wraps LibNoise Select, which chooses between two upstream generators by testing a third, the
 * control, against the bound fields. UpdateValues needs all three inputs before it builds or
 * rewires the module. WriteXML writes the three inputs first and then a Select element that refers
 * to them by name plus instance id.
 */
using LibNoise;
using LibNoise.Modifiers;

using System.Text;

using UnityEngine;

using XNode;

[CreateNodeMenu("Modules/Modifiers/Select")]
public class SelectModifierNode : BaseLibNoiseModuleNode
{
    [Input(ShowBackingValue.Always)]
    [Tooltip("Module to get value from if control module value is out of bounds.")]
    public BaseLibNoiseModuleNode OutOfBoundsModule;

    [Input(ShowBackingValue.Always)]
    [Tooltip("Module to get value from if control module value is in bounds.")]
    public BaseLibNoiseModuleNode InBoundsModule;

    [Input(ShowBackingValue.Always)]
    [Tooltip("Module that the upper and lower bounds are checked against.")]
    public BaseLibNoiseModuleNode ControlModule;

    [Tooltip("Min bounds value")]
    public float LowerBound;

    [Tooltip("Max bounds value")]
    public float UpperBound = 1;

    [Tooltip("Falloff value at the edge transition.")]
    public float EdgeFalloff = 0.5f;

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
                // Each port fills only its own field; a disconnected port leaves the old node in
                // place.
                if (port.fieldName == "OutOfBoundsModule") OutOfBoundsModule = port.Connection.node as BaseLibNoiseModuleNode;
                else if (port.fieldName == "InBoundsModule") InBoundsModule = port.Connection.node as BaseLibNoiseModuleNode;
                else if (port.fieldName == "ControlModule") ControlModule = port.Connection.node as BaseLibNoiseModuleNode;
            }
        }
        // All three inputs must yield a generator. If any is missing, the module is left as it was
        // and the bounds and falloff are not reapplied.
        if (OutOfBoundsModule == null || OutOfBoundsModule.GetGenerator() == null) return;
        if (InBoundsModule == null || InBoundsModule.GetGenerator() == null) return;
        if (ControlModule == null || ControlModule.GetGenerator() == null) return;

        // The constructor takes control, out-of-bounds, in-bounds in that order, matching
        // SourceModule1 for out-of-bounds and SourceModule2 for in-bounds in the rewiring branch.
        if (module == null)
            module = new Select(ControlModule.GetGenerator(), OutOfBoundsModule.GetGenerator(), InBoundsModule.GetGenerator());
        else
        {
            (module as Select).ControlModule = ControlModule.GetGenerator();
            (module as Select).SourceModule1 = OutOfBoundsModule.GetGenerator();
            (module as Select).SourceModule2 = InBoundsModule.GetGenerator();
        }

        (module as Select).SetBounds(LowerBound, UpperBound);
        (module as Select).EdgeFalloff = EdgeFalloff;
    }

    /// <summary>
    /// Returns a fixed string whatever the node's state.
    /// </summary>
    public override string GetTooltip()
    {
        return "Testing Tooltip";
    }

    public override StringBuilder WriteXML(StringBuilder _sb)
    {
        // If any input is missing, the export skips this node and its inputs entirely.
        if (ControlModule == null) return _sb;
        if (OutOfBoundsModule == null) return _sb;
        if (InBoundsModule == null) return _sb;

        // Inputs are written first, in the order control, out-of-bounds, in-bounds, so each
        // referenced module appears before this one. An input shared with other nodes is written
        // only once because of AlreadyProcessed.
        ControlModule.WriteXML(_sb);
        OutOfBoundsModule.WriteXML(_sb);
        InBoundsModule.WriteXML(_sb);

        if (!XMLOutputNode.AlreadyProcessed.Contains(GetInstanceID()))
        {
            _sb.AppendLine(string.Format("<module name=\"{0}\" type=\"{1}\">", name + GetInstanceID(), LibNoiseModuleTypes.Select));
            _sb.AppendLine(string.Format("   <property name=\"controlModule\" value=\"{0}\"/>", ControlModule.name + ControlModule.GetInstanceID()));
            _sb.AppendLine(string.Format("   <property name=\"sourceModule1\" value=\"{0}\"/>", OutOfBoundsModule.name + OutOfBoundsModule.GetInstanceID()));
            _sb.AppendLine(string.Format("   <property name=\"sourceModule2\" value=\"{0}\"/>", InBoundsModule.name + InBoundsModule.GetInstanceID()));
            // Both bounds share one value, lower first and then upper, joined by a comma.
            _sb.AppendLine(string.Format("   <property name=\"bounds\" value=\"{0},{1}\"/>", LowerBound.ToCultureInvariantString(), UpperBound.ToCultureInvariantString()));
            _sb.AppendLine(string.Format("   <property name=\"edgeFalloff\" value=\"{0}\"/>", EdgeFalloff.ToCultureInvariantString()));
            _sb.AppendLine(string.Format("</module>"));
            XMLOutputNode.AlreadyProcessed.Add(GetInstanceID());
        }

        return _sb;
    }
}
