/*
 * Feeds one source module through a BiomeOutputMapper together with a list of biome ranges set in
 * the inspector. UpdateValues picks up the connected source, builds or rewires the mapper, and
 * hands it a copy of BiomeRanges. WriteXML writes the source first, then one element with three
 * properties for each range.
 */
using System;
using LibNoise;
using UnityEngine;
using WorldGenerationEngine.Input;
using XNode;

[CreateNodeMenu("Modules/Modifiers/Biome Mapper")]
public class BiomeMapperNode : BaseLibNoiseModuleNode
{
    [Input(ShowBackingValue.Never, ConnectionType.Override)]
    public BaseLibNoiseModuleNode SourceModule;

    [SerializeField]
    public BiomeRange[] BiomeRanges = new BiomeRange[0];

    /// <summary>
    /// The values are explicit and not contiguous. The XML writes both the name and this byte
    /// value, so changing a value changes the output.
    /// </summary>
    public enum BiomeIDs : byte
    {
        Invalid = 0,
        Snow = 1,
        PineForest = 3,
        Desert = 5,
        Wasteland = 8,
        BurntForest = 9
    }

    [Serializable]
    public struct BiomeRange
    {
        public BiomeIDs ID;
        public Vector2 Range;
    }

    /// <summary>
    /// GetGenerator is not overridden here, so the module changes only when this runs or when an
    /// update reaches UpdateValues through the base class.
    /// </summary>
    public override void OnCreateConnection(NodePort from, NodePort to)
    {
        base.OnCreateConnection(from, to);
        UpdateValues();
    }

    public override void UpdateValues()
    {
        foreach (NodePort port in Inputs)
        {
            if (port.Connection != null)
                if (port.fieldName == "SourceModule")
                    SourceModule = port.Connection.node as BaseLibNoiseModuleNode;
        }

        if (SourceModule == null || SourceModule.GetGenerator() == null)
            return;

        // The range list is set on every pass, including the first, and it is a copy. Edits to
        // BiomeRanges therefore take effect only on the next UpdateValues, and an empty array
        // gives an empty list.
        if (module == null)
        {
            module = new BiomeOutputMapper(SourceModule.GetGenerator());
        }
        else
        {
            (module as BiomeOutputMapper).SourceModule = SourceModule.GetGenerator();
        }
        (module as BiomeOutputMapper).BiomeRanges = new System.Collections.Generic.List<BiomeRange>(BiomeRanges);
    }

    public override System.Text.StringBuilder WriteXML(System.Text.StringBuilder _sb)
    {
        if (SourceModule == null)
            return _sb;

        SourceModule.WriteXML(_sb);

        if (!XMLOutputNode.AlreadyProcessed.Contains(GetInstanceID()))
        {
            _sb.AppendLine($"<module name=\"{name + GetInstanceID()}\" type=\"{LibNoiseModuleTypes.BiomeIDMapper}\">");
            _sb.AppendLine($"   <property name=\"sourceModule\" value=\"{SourceModule.name + SourceModule.GetInstanceID()}\"/>");

            // Index i keeps each range's three properties together, e.g. Desert at i = 0 gives
            // biomemap0.BiomeName Desert and biomemap0.ID 5.
            for (int i = 0; i < BiomeRanges.Length; i++)
            {
                _sb.AppendLine($"   <property name=\"biomemap{i}.BiomeName\" value=\"{BiomeRanges[i].ID.ToString()}\"/>");
                _sb.AppendLine($"   <property name=\"biomemap{i}.ID\" value=\"{(byte)BiomeRanges[i].ID}\"/>");
                _sb.AppendLine($"   <property name=\"biomemap{i}.Range\" value=\"{BiomeRanges[i].Range.x.ToCultureInvariantString()},{BiomeRanges[i].Range.y.ToCultureInvariantString()}\"/>");
            }

            _sb.AppendLine($"</module>");

            XMLOutputNode.AlreadyProcessed.Add(GetInstanceID());
        }
        return _sb;
    }

}
