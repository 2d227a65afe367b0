/*
 * Wraps LibNoise ScaleBiasOutput around one upstream node's generator and applies the Scale and
 * Bias fields to it. UpdateValues resolves the connected source and then creates or rewires the
 * module. WriteXML writes the source first, then this module with a reference to it.
 */
using LibNoise;
using LibNoise.Modifiers;

using System.Text;

using UnityEngine;

using XNode;

[CreateNodeMenu("Modules/Modifiers/Scale Bias Output")]
public class ScaleBiasModifierNode : BaseLibNoiseModuleNode
{
    [Input(ShowBackingValue.Never)] public BaseLibNoiseModuleNode SourceModule;
    public float Scale;
    public float Bias;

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
            // Only connected ports assign the field, so a disconnected port leaves it holding its
            // last node.
            if (port.Connection != null)
                if (port.fieldName == "SourceModule") SourceModule = port.Connection.node as BaseLibNoiseModuleNode;
        }
        // Without a source that yields a generator the refresh stops here: Scale and Bias are not
        // applied, and the module keeps its previous state, which may be null.
        if (SourceModule == null || SourceModule.GetGenerator() == null) return;

        if (module == null)
            module = new ScaleBiasOutput(SourceModule.GetGenerator());
        else
            (module as ScaleBiasOutput).SourceModule = SourceModule.GetGenerator();

        (module as ScaleBiasOutput).Scale = Scale;
        (module as ScaleBiasOutput).Bias = Bias;
    }

    public override StringBuilder WriteXML(StringBuilder _sb)
    {
        if (SourceModule == null) return _sb;
        // The source is written before this module so its element comes ahead of the reference to
        // it.
        SourceModule.WriteXML(_sb);

        if (!XMLOutputNode.AlreadyProcessed.Contains(GetInstanceID()))
        {
            _sb.AppendLine(string.Format("<module name=\"{0}\" type=\"{1}\">", name + GetInstanceID(), LibNoiseModuleTypes.ScaleBiasOutput));
            _sb.AppendLine(string.Format("   <property name=\"sourceModule\" value=\"{0}\"/>", SourceModule.name + SourceModule.GetInstanceID()));
            _sb.AppendLine(string.Format("   <property name=\"scale\" value=\"{0}\"/>", Scale.ToCultureInvariantString()));
            _sb.AppendLine(string.Format("   <property name=\"bias\" value=\"{0}\"/>", Bias.ToCultureInvariantString()));
            _sb.AppendLine(string.Format("</module>"));
            XMLOutputNode.AlreadyProcessed.Add(GetInstanceID());
        }

        return _sb;
    }
}
