/*
 * Holds the graph's final module and returns its value at a point, clamped to 0–1, or 0 when there
 * is no module or generator. A static Instance is set in each Init, so the most recently
 * initialised node is the one it refers to.
 */
using UnityEngine;
using XNode;

[CreateNodeMenu("Previewers/Generation Manager Output")]
public class GenerationManagerOutputNode : BaseRWGNode
{
    [Input(ShowBackingValue.Always, ConnectionType.Override)]
    public BaseLibNoiseModuleNode Module;

    public static GenerationManagerOutputNode Instance
    {
        get;
        private set;
    }

    protected override void Init()
    {
        base.Init();
        Instance = this;
        UpdateValues();
    }

    public float GetValue(float x, float y, float z)
    {
        if (Module != null)
        {
            LibNoise.IModule generator = Module.GetGenerator();
            if (generator != null)
            {
                // For example -0.3 becomes 0 and 1.4 becomes 1.
                return Mathf.Clamp01((float)generator.GetValue(x, y, z));
            }
        }

        return 0;
    }

    public override void UpdateValues()
    {
        foreach (NodePort input in Inputs)
        {
            if (input.Connection != null && input.fieldName == "Module")
            {
                // The as cast leaves Module null when the linked node is not a module node.
                Module = input.Connection.node as BaseLibNoiseModuleNode;
            }
        }
    }
}
