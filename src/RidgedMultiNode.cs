/*
 * Wraps a LibNoise RidgedMultifractal generator as a graph node. UpdateValues creates it on first
 * use, takes a connected Seed, clamps the octave count in place and sets frequency, quality,
 * lacunarity, octaves and the combined seed. GetGenerator and each new connection run it, so the
 * module follows the fields. WriteXML writes one module element per instance, guarded by the
 * shared processed set.
 */
using LibNoise;
using System.Text;
using System.Linq;
using UnityEngine;
using XNode;

[CreateNodeMenu("Modules/Noise/Ridged Multifractal")]
public class RidgedMultiNode : BaseLibNoiseModuleNode
{
    public float Frequency = 1;
    public NoiseQuality NoiseQuality = NoiseQuality.Standard;

    [Input(ShowBackingValue.Unconnected, ConnectionType.Override)]
    public int Seed;

    public int SeedAdditive = 0;
    public int Octaves = 1;
    public float Lacunarity = 0;

    public override LibNoise.IModule GetGenerator()
    {
        UpdateValues();

        return module;
    }

    public override void OnCreateConnection(NodePort from, NodePort to)
    {
        base.OnCreateConnection(from, to);
        // Updates right after linking so a connected seed takes effect at once.
        UpdateValues();
    }

    public override void UpdateValues()
    {
        if (module == null)
        {
            module = new RidgedMultifractal();
        }

        foreach (NodePort input in Inputs)
        {
            if (input.Connection != null && input.fieldName == "Seed")
            {
                // The cast unboxes, so the upstream value must be a boxed int.
                Seed = (int)input.Connection.node.GetValue(input.Connection);
            }
        }

        // Clamped in place so the XML matches the generator, e.g. 0 becomes 1 and 20 becomes 16.
        Octaves = Mathf.Clamp(Octaves, 1, 16);

        (module as RidgedMultifractal).Frequency = Frequency;
        (module as RidgedMultifractal).NoiseQuality = NoiseQuality;
        (module as RidgedMultifractal).Lacunarity = Lacunarity;
        (module as RidgedMultifractal).OctaveCount = Octaves;
        (module as RidgedMultifractal).Seed = Seed + SeedAdditive;
    }

    public override StringBuilder WriteXML(StringBuilder _sb)
    {
        if (!XMLOutputNode.AlreadyProcessed.Contains(GetInstanceID()))
        {
            // Only the additive is written; the generator uses Seed + SeedAdditive, e.g. 10 + 3 =
            // 13.
            _sb.AppendLine(string.Format("<module name=\"{0}\" type=\"{1}\" seed_additive=\"{2}\">", this.name + GetInstanceID().ToString(), LibNoiseModuleTypes.RidgedMultifractal.ToString(), SeedAdditive));
            _sb.AppendLine(string.Format("   <property name=\"frequency\" value=\"{0}\"/>", Frequency.ToCultureInvariantString()));
            // Quality is written as its enum number.
            _sb.AppendLine(string.Format("   <property name=\"noisequality\" value=\"{0}\"/>", (int)NoiseQuality));
            _sb.AppendLine(string.Format("   <property name=\"lacunarity\" value=\"{0}\"/>", Lacunarity.ToCultureInvariantString()));
            _sb.AppendLine(string.Format("   <property name=\"octavecount\" value=\"{0}\"/>", Octaves));
            _sb.AppendLine(string.Format("</module>"));

            XMLOutputNode.AlreadyProcessed.Add(GetInstanceID());
        }

        return _sb;
    }
}
