/*
 * Exposes a LibNoise Billow generator as a graph node. UpdateValues copies the inspector fields
 * and any connected seed onto one Billow, which it creates on first use and then reuses, and
 * WriteXML writes the same settings as a module element. GetGenerator and OnCreateConnection both
 * refresh the module before use.
 */
using LibNoise;

using System.Text;

using UnityEngine;

using XNode;

[CreateNodeMenu("Modules/Noise/Billow")]
public class BillowNode : BaseLibNoiseModuleNode
{
    [Input(ShowBackingValue.Unconnected)] public int Seed;
    /// <summary>
    /// Offset added to Seed before it reaches the generator, e.g. 100 plus 5 gives 105; only this
    /// offset, not Seed, goes into the XML.
    /// </summary>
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
        if (module == null)
            module = new Billow();

        foreach (var port in Inputs)
        {
            if (port.Connection != null)
            {
                // The cast unboxes, so the connected node must return an int.
                if (port.fieldName == "Seed") Seed = (int)port.Connection.node.GetValue(port.Connection);
            }
        }
        // Keeps octaves in 1..16: 0 becomes 1, 20 becomes 16.
        Octaves = Mathf.Clamp(Octaves, 1, 16);

        (module as Billow).Frequency = Frequency;
        (module as Billow).Persistence = Persistence;
        (module as Billow).NoiseQuality = NoiseQuality;
        (module as Billow).Lacunarity = Lacunarity;
        (module as Billow).OctaveCount = Octaves;
        (module as Billow).Seed = Seed + SeedAdditive;
    }

    public override StringBuilder WriteXML(StringBuilder _sb)
    {
        // AlreadyProcessed stops a node shared by several consumers from being written twice. The
        // name attribute joins the node name and instance id, e.g. Billow and 42 give Billow42.
        if (!XMLOutputNode.AlreadyProcessed.Contains(GetInstanceID()))
        {
            _sb.AppendLine(string.Format("<module name=\"{0}\" type=\"{1}\" seed_additive=\"{2}\">", name + GetInstanceID(), LibNoiseModuleTypes.Billow, SeedAdditive));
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
