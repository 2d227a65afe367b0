/*
 * Configures a NoiseFromStamp module from a list of stamp names plus rotation, scale, offset,
 * height, flip, blur and upscaling settings. The names persist as one comma-separated string; Init
 * splits it into a working list, the add and remove methods edit that list, and UpdateValues
 * pushes everything into the module, rebuilds it and joins the list back into the string. Init
 * must run first, since it creates both the module and the list that the other members use without
 * null checks.
 */
using LibNoise;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using XNode;

[CreateNodeMenu("Modules/Noise/Terrain Stamp")]
public class NoiseFromStampNode : BaseLibNoiseModuleNode
{
    /// <summary>
    /// Comma-joined store of the enabled stamp names, rewritten from the list at the end of each
    /// UpdateValues.
    /// </summary>
    [SerializeField]
    protected string StampNames = "";

    public float Frequency = 1;

    [Input(ShowBackingValue.Unconnected, ConnectionType.Override)]
    public int Seed;

    public int SeedAdditive = 0;

    public NoiseFromStamp.StampIntersectBlendMode BlendMode = NoiseFromStamp.StampIntersectBlendMode.Average;

    public float MinRotation = 0;
    public float MaxRotation = 0;
    public float RotationStepAmount = 0;

    public float MinScale = 1;
    public float MaxScale = 1;

    public float MinHeightMultiplier = 1;
    public float MaxHeightMultiplier = 1;

    public float MinOffsetX = 0;
    public float MinOffsetY = 0;

    public float MaxOffsetX = 0;
    public float MaxOffsetY = 0;

    public NoiseFromStamp.FlipOption XFlip = NoiseFromStamp.FlipOption.No;
    public NoiseFromStamp.FlipOption YFlip = NoiseFromStamp.FlipOption.No;

    public int BlurRadius;

    public NoiseFromStamp.UpscaleStyle UpscalingType = NoiseFromStamp.UpscaleStyle.Lerp;

    /// <summary>
    /// Working copy of the names, filled from StampNames in Init.
    /// </summary>
    private List<string> EnabledStampList;

    private NoiseFromStamp NoiseModule
    {
        // Null until Init has created the module.
        get { return (module as NoiseFromStamp); }
    }

    protected override void Init()
    {
        base.Init();
        module = new NoiseFromStamp();
        // An empty string splits into one empty entry, so "" gives [""] while "a,b" gives
        // ["a","b"]; GetStampList later drops the empty entry.
        EnabledStampList = new List<string>(StampNames.Split(','));
    }

    public override void OnCreateConnection(NodePort from, NodePort to)
    {
        base.OnCreateConnection(from, to);
        UpdateValues();
    }

    public bool HasStamp(string stampName)
    {
        // False before Init has built the list or when it holds no names.
        if (EnabledStampList == null || EnabledStampList.Count == 0)
        {
            return false;
        }

        return EnabledStampList.Contains(stampName);
    }

    public void AddStampName(string stampName)
    {
        // Empty names are ignored; duplicates are not checked, so a name can be added twice.
        if (stampName == "")
        {
            return;
        }

        EnabledStampList.Add(stampName);
        UpdateValues();
    }

    public void RemoveStampName(string stampName)
    {
        // List.Remove drops only the first match, so a name added twice stays listed once.
        EnabledStampList.Remove(stampName);
        UpdateValues();
    }

    public string[] GetStampList()
    {
        // Drops the first empty entry, which covers the one Split leaves for an empty StampNames.
        EnabledStampList.Remove("");
        return EnabledStampList.ToArray();
    }

    public override void Reset()
    {
        base.Reset();

        if (NoiseModule != null)
        {
            // Also resets the stamp module's own state after the base reset.
            NoiseModule.Reset();
        }
    }

    public override void UpdateValues()
    {
        foreach (NodePort input in Inputs)
        {
            if (input.Connection != null && input.fieldName == "Seed")
            {
                Seed = (int)input.Connection.node.GetValue(input.Connection);
            }
        }

        // Stamps are loaded only when none are loaded yet, before the module is given names and
        // rebuilt.
        if (StampManager.AllStamps == null)
        {
            StampManager.LoadStamps();
        }

        NoiseModule.SeedAdditive = SeedAdditive;
        NoiseModule.StampNames = GetStampList();
        // SetSeed takes the base seed; the additive was passed separately on the line above.
        NoiseModule.SetSeed(Seed);
        NoiseModule.Frequency = Frequency;

        NoiseModule.MinRotation = MinRotation;
        NoiseModule.MaxRotation = MaxRotation;
        NoiseModule.MinScale = MinScale;
        NoiseModule.MaxScale = MaxScale;

        NoiseModule.MinOffset = new Vector2(MinOffsetX, MinOffsetY);
        NoiseModule.MaxOffset = new Vector2(MaxOffsetX, MaxOffsetY);

        NoiseModule.BlendMode = BlendMode;

        NoiseModule.MinOutputMultiplier = MinHeightMultiplier;
        NoiseModule.MaxOutputMultiplier = MaxHeightMultiplier;

        NoiseModule.RotationStepAmount = RotationStepAmount;
        NoiseModule.XFlip = XFlip;
        NoiseModule.YFlip = YFlip;

        // Caps the radius at 100 with no lower bound, e.g. 250 is applied as 100.
        NoiseModule.BlurRadius = Mathf.Min(BlurRadius, 100);

        NoiseModule.Upscale = UpscalingType;
        // Rebuilds the module only after every setting above has been copied in.
        NoiseModule.InitNoCoroutine(false);

        // Stores the cleaned list, so an emptied list is saved as "".
        StampNames = string.Join(",", EnabledStampList.ToArray());
    }

    public override StringBuilder WriteXML(StringBuilder _sb)
    {
        if (!XMLOutputNode.AlreadyProcessed.Contains(GetInstanceID()))
        {
            // Unlike the other noise nodes, the seed additive goes in a property rather than an
            // attribute, and the seed itself is not written.
            _sb.AppendLine(string.Format("<module name=\"{0}\" type=\"{1}\">", this.name + GetInstanceID().ToString(), LibNoiseModuleTypes.TerrainStamper.ToString()));
            _sb.AppendLine(string.Format("   <property name=\"stampNames\" value=\"{0}\"/>", StampNames));
            _sb.AppendLine(string.Format("   <property name=\"blendMode\" value=\"{0}\"/>", BlendMode.ToString()));
            _sb.AppendLine(string.Format("   <property name=\"frequency\" value=\"{0}\"/>", Frequency.ToCultureInvariantString()));
            _sb.AppendLine(string.Format("   <property name=\"rotationMin\" value=\"{0}\"/>", MinRotation.ToCultureInvariantString()));
            _sb.AppendLine(string.Format("   <property name=\"rotationMax\" value=\"{0}\"/>", MaxRotation.ToCultureInvariantString()));
            _sb.AppendLine(string.Format("   <property name=\"rotationStepAmount\" value=\"{0}\"/>", RotationStepAmount.ToCultureInvariantString()));
            _sb.AppendLine(string.Format("   <property name=\"scaleMin\" value=\"{0}\"/>", MinScale.ToCultureInvariantString()));
            _sb.AppendLine(string.Format("   <property name=\"scaleMax\" value=\"{0}\"/>", MaxScale.ToCultureInvariantString()));
            _sb.AppendLine(string.Format("   <property name=\"minHeightMultiplier\" value=\"{0}\"/>", MinHeightMultiplier.ToCultureInvariantString()));
            _sb.AppendLine(string.Format("   <property name=\"maxHeightMultiplier\" value=\"{0}\"/>", MaxHeightMultiplier.ToCultureInvariantString()));
            // Offsets are written as x,y pairs.
            _sb.AppendLine(string.Format("   <property name=\"offsetMin\" value=\"{0},{1}\"/>", MinOffsetX.ToCultureInvariantString(), MinOffsetY.ToCultureInvariantString()));
            _sb.AppendLine(string.Format("   <property name=\"offsetMax\" value=\"{0},{1}\"/>", MaxOffsetX.ToCultureInvariantString(), MaxOffsetY.ToCultureInvariantString()));
            _sb.AppendLine(string.Format("   <property name=\"seedAdditive\" value=\"{0}\"/>", SeedAdditive));
            _sb.AppendLine(string.Format("   <property name=\"blurRadius\" value=\"{0}\"/>", BlurRadius));
            _sb.AppendLine(string.Format("   <property name=\"xflip\" value=\"{0}\"/>", XFlip.ToString()));
            _sb.AppendLine(string.Format("   <property name=\"yflip\" value=\"{0}\"/>", YFlip.ToString()));
            _sb.AppendLine(string.Format("   <property name=\"upscaleType\" value=\"{0}\"/>", UpscalingType.ToString()));
            _sb.AppendLine(string.Format("</module>"));

            XMLOutputNode.AlreadyProcessed.Add(GetInstanceID());
        }

        return _sb;
    }
}
