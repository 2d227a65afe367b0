/*
 * Shifts the input coordinates of one upstream generator by Position through LibNoise
 * TranslateInput and exports it as a TranslateInput module with x, y and z properties.
 * GetGenerator refreshes first, so the returned module carries the current offset and source.
 */
using LibNoise;
using LibNoise.Modifiers;

using System.Text;

using UnityEngine;

using XNode;

[CreateNodeMenu("Modules/Modifiers/Translate Coords")]
public class TranslateInputModifierNode : BaseLibNoiseModuleNode
{
    [Input(ShowBackingValue.Never)] public BaseLibNoiseModuleNode SourceModule;
    /// <summary>
    /// Its three components become the translation's X, Y and Z, both at construction and on every
    /// later refresh; e.g. (1, 0, -2) sets X 1, Y 0 and Z -2.
    /// </summary>
    public UnityEngine.Vector3 Position = Vector3.zero;

    public override IModule GetGenerator()
    {
        UpdateValues();
        return module;
    }

    public override void UpdateValues()
    {
        foreach (var port in Inputs)
        {
            if (port.Connection != null)
                if (port.fieldName == "SourceModule") SourceModule = port.Connection.node as BaseLibNoiseModuleNode;
        }
        // With no usable source the refresh ends here, leaving any earlier module and offset
        // unchanged.
        if (SourceModule == null || SourceModule.GetGenerator() == null) return;

        if (module == null)
            module = new TranslateInput(SourceModule.GetGenerator(), Position.x, Position.y, Position.z);
        else
        {
            (module as TranslateInput).SourceModule = SourceModule.GetGenerator();

            (module as TranslateInput).X = Position.x;
            (module as TranslateInput).Y = Position.y;
            (module as TranslateInput).Z = Position.z;
        }
    }

    public override StringBuilder WriteXML(StringBuilder _sb)
    {
        if (SourceModule == null) return _sb;
        // The source is exported before this module, so the reference below names an element that
        // is already written.
        SourceModule.WriteXML(_sb);

        if (!XMLOutputNode.AlreadyProcessed.Contains(GetInstanceID()))
        {
            _sb.AppendLine(string.Format("<module name=\"{0}\" type=\"{1}\">", name + GetInstanceID(), LibNoiseModuleTypes.TranslateInput));
            _sb.AppendLine(string.Format("   <property name=\"sourceModule\" value=\"{0}\"/>", SourceModule.name + SourceModule.GetInstanceID()));
            _sb.AppendLine(string.Format("   <property name=\"x\" value=\"{0}\"/>", Position.x.ToCultureInvariantString()));
            _sb.AppendLine(string.Format("   <property name=\"y\" value=\"{0}\"/>", Position.y.ToCultureInvariantString()));
            _sb.AppendLine(string.Format("   <property name=\"z\" value=\"{0}\"/>", Position.z.ToCultureInvariantString()));
            _sb.AppendLine(string.Format("</module>"));
            XMLOutputNode.AlreadyProcessed.Add(GetInstanceID());
        }

        return _sb;
    }
}
