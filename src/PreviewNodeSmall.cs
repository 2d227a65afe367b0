using System;
using System.IO;
using System.Threading;
using LibNoise;
using UnityEngine;
using XNode;

/// <summary>
/// Previewer: samples its input's generator as GetValue(x, 0, z) over a WorldSize square of the
/// world, scaled to a PreviewTextureSize square texture (values -1..1 shown black to white).
/// Rendering runs on worker threads; one preview renders at a time (ProcessingPreview), and the
/// others wait their turn.
/// </summary>
[CreateNodeMenu("Previewers/Preview")]
public class PreviewNodeSmall : BaseRWGNode
{
    [Input(ShowBackingValue.Never, ConnectionType.Override)]
    public BaseLibNoiseModuleNode Input;

    public int PreviewTextureSize = 128;

    public int WorldSize = 8192;

    [NonSerialized]
    public Texture2D PreviewTexture;

    public static PreviewNodeSmall ProcessingPreview;

    private int renderId;

    private bool waiting;

    public bool IsRendering => ProcessingPreview == this || waiting;

    public override void UpdateValues()
    {
        foreach (NodePort port in Inputs)
        {
            if (port.Connection != null && port.fieldName == "Input")
            {
                Input = port.Connection.node as BaseLibNoiseModuleNode;
            }
        }
        UpdateTexture();
    }

    public virtual void UpdateTexture()
    {
        IModule generator = Input != null ? Input.GetGenerator() : null;
        if (generator == null)
        {
            // Without a generator the old texture stays.
            return;
        }
        if (ProcessingPreview != null && ProcessingPreview != this)
        {
            // StartWaitingPreview starts it once the current render finishes.
            waiting = true;
            return;
        }
        waiting = false;
        ProcessingPreview = this;
        // Tasks compare against renderId, so a newer render makes older bands stop.
        int id = ++renderId;
        int size = PreviewTextureSize;
        // World units per pixel: 8192 / 128 gives 64.
        float step = (float)WorldSize / size;
        Color32[] pixels = new Color32[size * size];
        // At most one band per row; 8 processors and 128 rows give 32 bands of 4 rows.
        int bands = Math.Min(size, 4 * Environment.ProcessorCount);
        int bandsLeft = bands;
        bool cancelled = false;
        for (int b = 0; b < bands; b++)
        {
            ThreadManager.AddSingleTask(delegate (ThreadManager.TaskInfo _taskInfo)
            {
                int band = (int)_taskInfo.parameter;
                for (int y = band * size / bands; y < (band + 1) * size / bands; y++)
                {
                    // A newer render, or a graph update that cleared ProcessingPreview, makes this
                    // one stale.
                    if (id != renderId || ProcessingPreview != this)
                    {
                        cancelled = true;
                        return;
                    }
                    for (int x = 0; x < size; x++)
                    {
                        pixels[x + y * size] = GetColor(generator.GetValue(x * step, 0, y * step));
                    }
                }
            }, b, delegate (ThreadManager.TaskInfo _taskInfo, Exception _e)
            {
                // Only the last band to finish goes on.
                if (--bandsLeft > 0)
                {
                    return;
                }
                if (!cancelled && _e == null && id == renderId && ProcessingPreview == this)
                {
                    Texture2D tex = new Texture2D(size, size, TextureFormat.RGB24, false);
                    tex.SetPixels32(pixels);
                    tex.Apply();
                    PreviewTexture = tex;
                    if (this is PNGOutputNode png)
                    {
                        // Overwrites any earlier file of the same name.
                        string path = Utils.GetApplicationScratchPath() + "/" + png.FileName + ".png";
                        File.WriteAllBytes(path, tex.EncodeToPNG());
                        Log.Out("Wrote " + path);
                    }
                }
                // Released even after a cancel or error, so a waiting preview can start.
                if (ProcessingPreview == this && id == renderId)
                {
                    ProcessingPreview = null;
                    StartWaitingPreview();
                }
            });
        }
    }

    protected virtual Color32 GetColor(double _value)
    {
        // -1 gives 0, 0 gives 127, 1 gives 255; values outside are clamped.
        byte v = (byte)(Mathf.Clamp01(((float)_value + 1f) / 2f) * 255f);
        return new Color32(v, v, v, byte.MaxValue);
    }

    private void StartWaitingPreview()
    {
        if (graph == null)
        {
            return;
        }
        foreach (Node node in graph.nodes)
        {
            PreviewNodeSmall preview = node as PreviewNodeSmall;
            if (preview != null && preview.waiting)
            {
                preview.UpdateTexture();
                // Only the first waiting preview starts; the rest wait for it.
                return;
            }
        }
    }
}
