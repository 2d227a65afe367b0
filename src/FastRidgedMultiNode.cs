/*
 * Wraps a LibNoise FastRidgedMultifractal generator as a graph node and keeps it in step with the
 * node's fields. UpdateValues creates the generator on first use, takes a connected Seed, clamps
 * the octave count and copies every setting across. GetGenerator and new connections both run it,
 * so the returned module reflects current values. WriteXML emits one module element per node
 * instance, guarded by the shared processed set.
 */
using LibNoise;
using System.Text;
using System.Linq;
using UnityEngine;
using XNode;

[CreateNodeMenu("Modules/Noise/Fast Ridged Multifractal")]
public class FastRidgedMultiNode : BaseLibNoiseModuleNode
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
        // Runs after the base hook so a newly linked seed reaches the generator at once.
        UpdateValues();
    }

    public override void UpdateValues()
    {
        if (module == null)
        {
            module = new FastRidgedMultifractal();
        }

        foreach (NodePort input in Inputs)
        {
            if (input.Connection != null && input.fieldName == "Seed")
            {
                // A connected seed replaces the field; the cast unboxes, so the upstream value
                // must be a boxed int.
                Seed = (int)input.Connection.node.GetValue(input.Connection);
            }
        }

        // Clamped in place, so the field and the written XML hold the same count: 0 becomes 1, 20
        // becomes 16.
        Octaves = Mathf.Clamp(Octaves, 1, 16);

        (module as FastRidgedMultifractal).Frequency = Frequency;
        (module as FastRidgedMultifractal).NoiseQuality = NoiseQuality;
        (module as FastRidgedMultifractal).Lacunarity = Lacunarity;
        (module as FastRidgedMultifractal).OctaveCount = Octaves;
        (module as FastRidgedMultifractal).Seed = Seed + SeedAdditive;
    }

    public override StringBuilder WriteXML(StringBuilder _sb)
    {
        // The shared set of instance IDs keeps a node reached through several paths from being
        // written twice.
        if (!XMLOutputNode.AlreadyProcessed.Contains(GetInstanceID()))
        {
            // The module name is the node name plus its instance ID, the key other elements use to
            // reference it; only the seed additive is written, not the seed itself.
            _sb.AppendLine(string.Format("<module name=\"{0}\" type=\"{1}\" seed_additive=\"{2}\">", this.name + GetInstanceID().ToString(), LibNoiseModuleTypes.FastRidgedMultifractal.ToString(), SeedAdditive));
            _sb.AppendLine(string.Format("   <property name=\"frequency\" value=\"{0}\"/>", Frequency.ToCultureInvariantString()));
            _sb.AppendLine(string.Format("   <property name=\"noisequality\" value=\"{0}\"/>", (int)NoiseQuality));
            _sb.AppendLine(string.Format("   <property name=\"lacunarity\" value=\"{0}\"/>", Lacunarity.ToCultureInvariantString()));
            _sb.AppendLine(string.Format("   <property name=\"octavecount\" value=\"{0}\"/>", Octaves));
            _sb.AppendLine(string.Format("</module>"));

            XMLOutputNode.AlreadyProcessed.Add(GetInstanceID());
        }

        return _sb;
    }
}
