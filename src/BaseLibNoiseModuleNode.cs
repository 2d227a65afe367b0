/*
 * Base class for graph nodes that wrap a LibNoise IModule. Each node exposes itself on its Output
 * port and keeps the built module in the public module field, which subclasses create and update
 * in their UpdateValues.
 */
using LibNoise;
using System;
using UnityEngine;
using XNode;

[CreateNodeMenu(null)]
public class BaseLibNoiseModuleNode : BaseRWGNode
{
    [Output(ShowBackingValue.Never, ConnectionType.Multiple, false), Tooltip("Output Libnoise Module")]
    public BaseLibNoiseModuleNode Output;

    protected LibNoiseModuleTypes Type;
    protected const string MENU_PARENT_NAME = "Modules/";

    public IModule module;

    protected override void Init()
    {
        Output = this;
    }

    /// <summary>
    /// Every port yields the node itself rather than its module, so downstream nodes receive this
    /// node and call GetGenerator on it.
    /// </summary>
    public override object GetValue(NodePort port)
    {
        return this;
    }

    /// <summary>
    /// Returns the cached module without refreshing it; subclasses that need a rebuild first
    /// override this.
    /// </summary>
    public virtual IModule GetGenerator()
    {
        return module;
    }

    /// <summary>
    /// WriteXML writes these names, not their byte values, as the module type attribute.
    /// </summary>
    public enum LibNoiseModuleTypes : byte
    {
        //Generators Primitives
        Cylinder,
        Line,
        Plane,
        Sphere,

        //Modifiers
        AbsoluteOutput,
        Add,
        BiasOutput,
        Blend,
        ClampOutput,
        CurveOutput,
        DisplaceInput,
        ExponentialOutput,
        InvertInput,
        InvertOutput,
        LargerOutput,
        Multiply,
        Power,
        RotateInput,
        ScaleBiasOutput,
        ScaleInput,
        ScaleOutput,
        Select,
        SmallerOutput,
        Terrace,
        TranslateInput,

        //Generators
        Billow,
        Checkerboard,
        Constant,
        Cylinders,
        FastBillow,
        FastNoise,
        FastNoiseBasis,
        FastRidgedMultifractal,
        FastTurbulence,
        GradientNoiseBasis,
        RidgedMultifractal,
        Spheres,
        Turbulence,
        ValueNoiseBasis,
        Voronoi,

        //Custom Generators
        NoiseFromImage,
        BiomeIDMapper,
        Perlin,
        TerrainStamper,
        BiomeStamper,

        //Filters
        Blur,
        SlopeMapper,
        SplatMapper,

        //Node graph assets
        GraphAsset
    }

}
