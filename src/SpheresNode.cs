/*
 * Wraps a LibNoise Spheres generator whose only setting is frequency; it has no seed. Init creates
 * the module before base.Init, and GetGenerator copies the frequency across on each call before
 * returning it.
 */
using LibNoise;
using System.Text;
using System.Linq;
using UnityEngine;
using XNode;

[CreateNodeMenu("Modules/Noise/Spheres")]
public class SpheresNode : BaseLibNoiseModuleNode
{
    public float Frequency = 1;

    protected override void Init()
    {      
        if (module == null)
        {
            module = new Spheres();
        }

        base.Init();
    }

    public override LibNoise.IModule GetGenerator()
    {
        UpdateValues();

        return module;
    }

    /// <summary>
    /// Casts without a null check, so it relies on Init having created the module.
    /// </summary>
    public override void UpdateValues()
    {
        (module as Spheres).Frequency = Frequency;
    }

    public override StringBuilder WriteXML(StringBuilder _sb)
    {
        if (!XMLOutputNode.AlreadyProcessed.Contains(GetInstanceID()))
        {
            // No seed_additive attribute, since this generator has no seed.
            _sb.AppendLine(string.Format("<module name=\"{0}\" type=\"{1}\">", this.name + GetInstanceID().ToString(), LibNoiseModuleTypes.Spheres.ToString()));
            _sb.AppendLine(string.Format("   <property name=\"frequency\" value=\"{0}\"/>", Frequency.ToCultureInvariantString()));
            _sb.AppendLine(string.Format("</module>"));

            XMLOutputNode.AlreadyProcessed.Add(GetInstanceID());
        }

        return _sb;
    }
}
