/*
 * Wraps a Turbulence generator around another node's generator. UpdateValues reads the connected
 * source and seed, stops while no source generator exists, and otherwise creates the module on
 * first use and applies clamped power and roughness, the combined seed and the current source in
 * the same pass. WriteXML writes the source's element before its own, so the reference in
 * sourceModule points to an element already written.
 */
using LibNoise;
using System.Text;
using System.Linq;
using UnityEngine;
using XNode;

[CreateNodeMenu("Modules/Modifiers/Turbulance")]
public class TurbulenceNode : BaseLibNoiseModuleNode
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
        // Each linked port overrides its backing field.
        foreach (NodePort input in Inputs)
        {
            if (input.Connection != null)
            {
                if (input.fieldName == "SourceModule")
                {
                    SourceModule = (BaseLibNoiseModuleNode)input.Connection.node.GetValue(input.Connection);
                }
                else if (input.fieldName == "Seed")
                {
                    Seed = (int)input.Connection.node.GetValue(input.Connection);
                }
            }
        }

        // Until a source with a generator is linked, the module is neither created nor updated.
        if (SourceModule == null || SourceModule.GetGenerator() == null)
        {
            return;
        }

        if (module == null)
        {
            // Built around the source only once; later passes swap the source through the
            // SourceModule property instead.
            module = new Turbulence(SourceModule.GetGenerator());
        }
        
        (module as Turbulence).Frequency = Frequency;
        (module as Turbulence).Power = Mathf.Clamp(Power, 1f, 1000f);
        (module as Turbulence).Roughness = Mathf.Clamp(Roughness, 0, 30);
        (module as Turbulence).Seed = Seed + SeedAdditive;
        (module as Turbulence).SourceModule = SourceModule.GetGenerator();

    }

    public override StringBuilder WriteXML(StringBuilder _sb)
    {
        // Nothing is written without a source, since the element would reference no module.
        if (SourceModule == null)
        {
            return _sb;
        }

        // Its own processed check keeps a shared source from being written twice.
        SourceModule.WriteXML(_sb);

        if (!XMLOutputNode.AlreadyProcessed.Contains(GetInstanceID()))
        {
            _sb.AppendLine(string.Format("<module name=\"{0}\" type=\"{1}\" seed_additive=\"{2}\">", this.name + GetInstanceID().ToString(), LibNoiseModuleTypes.Turbulence.ToString(), SeedAdditive));
            _sb.AppendLine(string.Format("   <property name=\"frequency\" value=\"{0}\"/>", Frequency.ToCultureInvariantString()));
            // Written clamped like the generator's value: power 0.5 becomes 1 and 2000 becomes
            // 1000, while the field keeps the raw number.
            _sb.AppendLine(string.Format("   <property name=\"power\" value=\"{0}\"/>", Mathf.Clamp(Power, 1f, 1000f).ToCultureInvariantString()));
            // Roughness 40 is written as 30 and -2 as 0.
            _sb.AppendLine(string.Format("   <property name=\"roughness\" value=\"{0}\"/>", Mathf.Clamp(Roughness, 0, 30)));
            _sb.AppendLine(string.Format("   <property name=\"sourceModule\" value=\"{0}\"/>", SourceModule.name + SourceModule.GetInstanceID().ToString()));
            _sb.AppendLine(string.Format("</module>"));

            XMLOutputNode.AlreadyProcessed.Add(GetInstanceID());
        }

        return _sb;
    }
}
