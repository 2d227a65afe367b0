using System.Collections.Generic;
using UnityEngine;
using XNode;

/// <summary>
/// Previewer for biome ids: each value is a biome byte shown in its colour (unknown ids black).
/// </summary>
[CreateNodeMenu("Previewers/Biome Preview")]
public class PreviewNodeBiome : PreviewNodeSmall
{
    public static Dictionary<byte, Color32> BiomeColors = new Dictionary<byte, Color32>
    {
        { 1, new Color32(255, 255, 255, 255) },
        { 3, new Color32(0, 110, 30, 255) },
        { 5, new Color32(230, 200, 110, 255) },
        { 8, new Color32(150, 130, 100, 255) },
        { 9, new Color32(60, 40, 40, 255) }
    };

    protected override Color32 GetColor(double _value)
    {
        Color32 color;
        return BiomeColors.TryGetValue((byte)_value, out color) ? color : new Color32(0, 0, 0, 255);
    }
}
