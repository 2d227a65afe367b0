/*
 * Wraps a LibNoise FastNoise generator in a graph node with the same settings as the billow nodes.
 * UpdateValues builds the FastNoise once, pulls a connected seed, clamps octaves and copies every
 * field across. WriteXML serializes those fields into a module element keyed by node name and
 * instance id.
 */
using LibNoise;

using System.Text;

using UnityEngine;

using XNode;

[CreateNodeMenu("Modules/Noise/Fast Noise")]
public class FastNoiseNode : BaseLibNoiseModuleNode
{
    [Input(ShowBackingValue.Unconnected)] public int Seed;
    public int SeedAdditive = 0;
    public float Frequency = 1.0f;
    public float Persistence;
    public NoiseQuality NoiseQuality = NoiseQuality.Standard;
    public float Lacunarity;
    /// <summary>
    /// Clamped to 1..16 on each UpdateValues.
    /// </summary>
    public int Octaves = 1;

    /// <summary>
    /// Because it refreshes first, a caller gets a module that matches the current fields.
    /// </summary>
    public override IModule GetGenerator()
    {
        UpdateValues();
        return module;
    }

    /// <summary>
    /// Refreshes after each new connection so a freshly wired seed reaches the generator
    /// immediately.
    /// </summary>
    public override void OnCreateConnection(NodePort from, NodePort to)
    {
        base.OnCreateConnection(from, to);
        UpdateValues();
    }

    public override void UpdateValues()
    {
        if (module == null)
            module = new FastNoise();

        foreach (var port in Inputs)
        {
            if (port.Connection != null)
            {
                if (port.fieldName == "Seed") Seed = (int)port.Connection.node.GetValue(port.Connection);
            }
        }
        // The seed sum below is plain int addition: Seed 7 with SeedAdditive -2 gives 5.
        Octaves = Mathf.Clamp(Octaves, 1, 16);

        (module as FastNoise).Frequency = Frequency;
        (module as FastNoise).Persistence = Persistence;
        (module as FastNoise).NoiseQuality = NoiseQuality;
        (module as FastNoise).Lacunarity = Lacunarity;
        (module as FastNoise).OctaveCount = Octaves;
        (module as FastNoiseBasis).Seed = Seed + SeedAdditive;
    }

    public override StringBuilder WriteXML(StringBuilder _sb)
    {
        // Once this node's id is recorded, later calls during the same export append nothing and
        // just return the builder.
        if (!XMLOutputNode.AlreadyProcessed.Contains(GetInstanceID()))
        {
            _sb.AppendLine(string.Format("<module name=\"{0}\" type=\"{1}\" seed_additive=\"{2}\">", name + GetInstanceID(), LibNoiseModuleTypes.FastNoise, SeedAdditive));
            _sb.AppendLine(string.Format("   <property name=\"frequency\" value=\"{0}\"/>", Frequency.ToCultureInvariantString()));
            _sb.AppendLine(string.Format("   <property name=\"persistence\" value=\"{0}\"/>", Persistence.ToCultureInvariantString()));
            _sb.AppendLine(string.Format("   <property name=\"noisequality\" value=\"{0}\"/>", (int)NoiseQuality));
            _sb.AppendLine(string.Format("   <property name=\"lacunarity\" value=\"{0}\"/>", Lacunarity.ToCultureInvariantString()));
            _sb.AppendLine(string.Format("   <property name=\"octavecount\" value=\"{0}\"/>", Octaves));
            _sb.AppendLine(string.Format("</module>"));
            XMLOutputNode.AlreadyProcessed.Add(GetInstanceID());
        }

        return _sb;
    }
}
