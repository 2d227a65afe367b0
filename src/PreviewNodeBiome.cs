using System.Collections.Generic;
using UnityEngine;
using XNode;

/// <summary>
/// Previewer for biome ids: each value is a biome byte shown in its colour (unknown ids black),
/// the same colours as BiomeDefinition.BiomeColors.
/// </summary>
[CreateNodeMenu("Previewers/Biome Preview")]
public class PreviewNodeBiome : PreviewNodeSmall
{
    public static Dictionary<byte, Color32> BiomeColors = new Dictionary<byte, Color32>
    {
        { 1, new Color32(255, 255, 255, 255) },
        { 3, new Color32(0, 64, 0, 255) },
        { 5, new Color32(255, 228, 119, 255) },
        { 8, new Color32(255, 168, 0, 255) },
        { 9, new Color32(186, 0, 255, 255) }
    };

    protected override Color32 GetColor(double _value)
    {
        Color32 color;
        return BiomeColors.TryGetValue((byte)_value, out color) ? color : new Color32(0, 0, 0, 255);
    }
}
