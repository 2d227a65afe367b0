/*
 * Follows the same pattern as the Billow node but uses LibNoise FastBillow. Fields are copied onto
 * one reused FastBillow in UpdateValues, GetGenerator refreshes before returning it, and WriteXML
 * emits a FastBillow module element once per node.
 */
using LibNoise;

using System.Text;

using UnityEngine;

using XNode;

[CreateNodeMenu("Modules/Noise/Fast Billow")]
public class FastBillowNode : BaseLibNoiseModuleNode
{
    /// <summary>
    /// When this port is connected, UpdateValues overwrites the field with the connected value.
    /// </summary>
    [Input(ShowBackingValue.Unconnected)] public int Seed;
    public int SeedAdditive = 0;
    public float Frequency = 1.0f;
    public float Persistence;
    public NoiseQuality NoiseQuality = NoiseQuality.Standard;
    public float Lacunarity;
    public int Octaves = 1;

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
        // The module is created once and reused, so edits change the existing generator's
        // properties instead of replacing it.
        if (module == null)
            module = new FastBillow();

        foreach (var port in Inputs)
        {
            if (port.Connection != null)
            {
                if (port.fieldName == "Seed") Seed = (int)port.Connection.node.GetValue(port.Connection);
            }
        }
        // Clamping writes back into the field, so the inspector value itself is corrected, e.g. 40
        // becomes 16. Below, the seed is set through the FastNoiseBasis view of the same object,
        // so that cast must succeed for the seed to apply.
        Octaves = Mathf.Clamp(Octaves, 1, 16);

        (module as FastBillow).Frequency = Frequency;
        (module as FastBillow).Persistence = Persistence;
        (module as FastBillow).NoiseQuality = NoiseQuality;
        (module as FastBillow).Lacunarity = Lacunarity;
        (module as FastBillow).OctaveCount = Octaves;
        (module as FastNoiseBasis).Seed = Seed + SeedAdditive;
    }

    public override StringBuilder WriteXML(StringBuilder _sb)
    {
        if (!XMLOutputNode.AlreadyProcessed.Contains(GetInstanceID()))
        {
            _sb.AppendLine(string.Format("<module name=\"{0}\" type=\"{1}\" seed_additive=\"{2}\">", name + GetInstanceID(), LibNoiseModuleTypes.FastBillow, SeedAdditive));
            _sb.AppendLine(string.Format("   <property name=\"frequency\" value=\"{0}\"/>", Frequency.ToCultureInvariantString()));
            _sb.AppendLine(string.Format("   <property name=\"persistence\" value=\"{0}\"/>", Persistence.ToCultureInvariantString()));
            _sb.AppendLine(string.Format("   <property name=\"noisequality\" value=\"{0}\"/>", (int)NoiseQuality));
            _sb.AppendLine(string.Format("   <property name=\"lacunarity\" value=\"{0}\"/>", Lacunarity.ToCultureInvariantString()));
            // Octaves is written as it stands; it is clamped only when UpdateValues has run.
            _sb.AppendLine(string.Format("   <property name=\"octavecount\" value=\"{0}\"/>", Octaves));
            _sb.AppendLine(string.Format("</module>"));
            XMLOutputNode.AlreadyProcessed.Add(GetInstanceID());
        }

        return _sb;
    }
}
