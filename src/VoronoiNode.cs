/*
 * Wraps a LibNoise Voronoi generator as a graph node. UpdateValues creates it on first use, takes
 * a connected Seed and sets frequency, displacement, the distance flag and the combined seed;
 * GetGenerator and each new connection run it so the module follows the fields. WriteXML writes
 * one module element per instance, skipped when its ID is already in the shared processed set.
 */
using LibNoise;
using System.Text;
using System.Linq;
using UnityEngine;
using XNode;

[CreateNodeMenu("Modules/Noise/Voronoi")]
public class VoronoiNode : BaseLibNoiseModuleNode
{
    public float Frequency = 1f;
    public float Displacement = 1f;

    [Input(ShowBackingValue.Unconnected, ConnectionType.Override)]
    public int Seed;

    public bool DistanceEnabled = false;
    public int SeedAdditive = 0;

    public override LibNoise.IModule GetGenerator()
    {
        UpdateValues();

        return module;
    }

    public override void OnCreateConnection(NodePort from, NodePort to)
    {
        base.OnCreateConnection(from, to);
        // Updates right after linking so a connected seed reaches the generator at once.
        UpdateValues();
    }

    public override void UpdateValues()
    {
        if (module == null)
        {
            module = new Voronoi();
        }

        foreach (NodePort input in Inputs)
        {
            if (input.Connection != null && input.fieldName == "Seed")
            {
                // The cast unboxes, so the upstream value must be a boxed int.
                Seed = (int)input.Connection.node.GetValue(input.Connection);
            }
        }

        (module as Voronoi).Frequency = Frequency;
        (module as Voronoi).Displacement = Displacement;
        (module as Voronoi).DistanceEnabled = DistanceEnabled;
        (module as Voronoi).Seed = Seed + SeedAdditive;
    }

    public override StringBuilder WriteXML(StringBuilder _sb)
    {
        if (!XMLOutputNode.AlreadyProcessed.Contains(GetInstanceID()))
        {
            // Only the additive is written; the generator's seed is Seed + SeedAdditive, e.g. 10 +
            // 3 = 13.
            _sb.AppendLine(string.Format("<module name=\"{0}\" type=\"{1}\" seed_additive=\"{2}\">", this.name + GetInstanceID().ToString(), LibNoiseModuleTypes.Voronoi.ToString(), SeedAdditive));
            _sb.AppendLine(string.Format("   <property name=\"frequency\" value=\"{0}\"/>", Frequency.ToCultureInvariantString()));
            _sb.AppendLine(string.Format("   <property name=\"displacement\" value=\"{0}\"/>", Displacement.ToCultureInvariantString()));
            // A bool formats as True or False.
            _sb.AppendLine(string.Format("   <property name=\"distanceenabled\" value=\"{0}\"/>", DistanceEnabled));
            _sb.AppendLine(string.Format("</module>"));

            XMLOutputNode.AlreadyProcessed.Add(GetInstanceID());
        }

        return _sb;
    }
}
