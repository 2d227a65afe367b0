/*
 * Wraps a LibNoise Perlin generator as a graph node. UpdateValues creates it on first use, takes a
 * connected Seed, clamps the octave count in place and copies frequency, persistence, quality,
 * lacunarity, octaves and the combined seed across. GetGenerator runs it on every call, so the
 * returned module is current. WriteXML writes one module element per instance, skipped when the
 * shared processed set already holds its ID.
 */
using LibNoise;
using System.Text;
using System.Linq;
using UnityEngine;
using XNode;

[CreateNodeMenu("Modules/Noise/Perlin Noise")]
public class PerlinNoiseNode : BaseLibNoiseModuleNode
{
    public float Frequency = 1;
    public float Persistence = 0.5f;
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

    public override void UpdateValues()
    {
        if (module == null)
        {
            module = new Perlin();
        }

        foreach (NodePort input in Inputs)
        {
            if (input.Connection != null && input.fieldName == "Seed")
            {
                // The cast unboxes, so the upstream value must be a boxed int.
                Seed = (int)input.Connection.node.GetValue(input.Connection);
            }
        }

        // Written back to the field so the XML octave count matches the generator: 0 becomes 1, 20
        // becomes 16.
        Octaves = Mathf.Clamp(Octaves, 1, 16);
        
        (module as Perlin).Frequency = Frequency;
        (module as Perlin).Persistence = Persistence;
        (module as Perlin).NoiseQuality = NoiseQuality;
        (module as Perlin).Lacunarity = Lacunarity;
        (module as Perlin).OctaveCount = Octaves;
        (module as Perlin).Seed = Seed + SeedAdditive;
    }

    public override StringBuilder WriteXML(StringBuilder _sb)
    {
        if (!XMLOutputNode.AlreadyProcessed.Contains(GetInstanceID()))
        {
            // seed_additive carries only the additive; the generator's seed is Seed +
            // SeedAdditive, so 10 and 3 give 13.
            _sb.AppendLine(string.Format("<module name=\"{0}\" type=\"{1}\" seed_additive=\"{2}\">", this.name + GetInstanceID().ToString(), LibNoiseModuleTypes.Perlin.ToString(), SeedAdditive));
            _sb.AppendLine(string.Format("   <property name=\"frequency\" value=\"{0}\"/>", Frequency.ToCultureInvariantString()));
            _sb.AppendLine(string.Format("   <property name=\"persistence\" value=\"{0}\"/>", Persistence.ToCultureInvariantString()));
            // Quality is written as its enum number, not its name.
            _sb.AppendLine(string.Format("   <property name=\"noisequality\" value=\"{0}\"/>", (int)NoiseQuality));
            _sb.AppendLine(string.Format("   <property name=\"lacunarity\" value=\"{0}\"/>", Lacunarity.ToCultureInvariantString()));
            _sb.AppendLine(string.Format("   <property name=\"octavecount\" value=\"{0}\"/>", Octaves));
            _sb.AppendLine(string.Format("</module>"));

            XMLOutputNode.AlreadyProcessed.Add(GetInstanceID());
        }

        return _sb;
    }
}
