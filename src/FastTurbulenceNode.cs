/*
 * Wraps a FastTurbulence generator that distorts another node's generator. UpdateValues copies
 * each connected port into its field, then stops while there is no source generator. On first use
 * it creates the module around that source and calls itself again, so the new module gets the
 * settings. Power and roughness are clamped when applied and when written, while the fields keep
 * their raw numbers. WriteXML writes the source module first, then this one, which names the
 * source by its node name plus instance ID.
 */
using LibNoise;
using System.Text;
using System.Linq;
using UnityEngine;
using XNode;

[CreateNodeMenu("Modules/Modifiers/Fast Turbulance")]
public class FastTurbulenceNode : BaseLibNoiseModuleNode
{
    public float Frequency = 1f;
    public float Power = 1f;
    public int Roughness = 1;

    [Input(ShowBackingValue.Always, ConnectionType.Override)]
    public BaseLibNoiseModuleNode SourceModule;

    [Input(ShowBackingValue.Unconnected, ConnectionType.Override)]
    public int Seed;

    public int SeedAdditive = 0;

    public override void UpdateValues()
    {
        foreach (NodePort input in Inputs)
        {
            // Only linked ports are read; an unlinked port leaves its field as edited.
            if (input.Connection != null)
            {
                if (input.fieldName == "Seed")
                {
                    Seed = (int)input.Connection.node.GetValue(input.Connection);
                }
                else if (input.fieldName == "Frequency")
                {
                    Frequency = (float)input.Connection.node.GetValue(input.Connection);
                }
                else if (input.fieldName == "Power")
                {
                    Power = (float)input.Connection.node.GetValue(input.Connection);
                }
                else if (input.fieldName == "Roughness")
                {
                    Roughness = (int)input.Connection.node.GetValue(input.Connection);
                }
                else if (input.fieldName == "SourceModule")
                {
                    SourceModule = (BaseLibNoiseModuleNode)input.Connection.node.GetValue(input.Connection);
                }
            }
        }

        // Without a source generator there is nothing to wrap, so the module is neither created
        // nor updated.
        if (SourceModule == null || SourceModule.GetGenerator() == null)
        {
            return;
        }

        if (module == null)
        {
            module = new FastTurbulence(SourceModule.GetGenerator());
            // The second pass finds the module set and goes on to copy the settings below.
            UpdateValues();
            return;
        }

        (module as FastTurbulence).Frequency = Frequency;
        (module as FastTurbulence).Power = Mathf.Clamp(Power, 1f, 1000f);
        (module as FastTurbulence).Roughness = Mathf.Clamp(Roughness, 0, 30);
        (module as FastTurbulence).Seed = Seed + SeedAdditive;
        (module as FastTurbulence).SourceModule = SourceModule.GetGenerator();
    }

    public override StringBuilder WriteXML(StringBuilder _sb)
    {
        // No element is written without a source, since it would have nothing to reference.
        if (SourceModule == null)
        {
            return _sb;
        }

        // Written first so the source's element comes before this one; its own processed check
        // stops it repeating.
        SourceModule.WriteXML(_sb);

        if (!XMLOutputNode.AlreadyProcessed.Contains(GetInstanceID()))
        {
            _sb.AppendLine(string.Format("<module name=\"{0}\" type=\"{1}\" seed_additive=\"{2}\">", this.name + GetInstanceID().ToString(), LibNoiseModuleTypes.FastTurbulence.ToString(), SeedAdditive));
            _sb.AppendLine(string.Format("   <property name=\"frequency\" value=\"{0}\"/>", Frequency.ToCultureInvariantString()));
            // Same clamp as the generator: power 0.5 is written as 1 and 2000 as 1000.
            _sb.AppendLine(string.Format("   <property name=\"power\" value=\"{0}\"/>", Mathf.Clamp(Power, 1f, 1000f).ToCultureInvariantString()));
            // Roughness 40 is written as 30 and -2 as 0, matching what the generator receives.
            _sb.AppendLine(string.Format("   <property name=\"roughness\" value=\"{0}\"/>", Mathf.Clamp(Roughness, 0, 30)));
            _sb.AppendLine(string.Format("   <property name=\"sourceModule\" value=\"{0}\"/>", SourceModule.name + SourceModule.GetInstanceID().ToString()));
            _sb.AppendLine(string.Format("</module>"));

            XMLOutputNode.AlreadyProcessed.Add(GetInstanceID());
        }

        return _sb;
    }
}
