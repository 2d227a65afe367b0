using System.Collections.Generic;
using UnityEngine;
using XNode;

/// <summary>
/// Previewer for biome ids: each value is a biome byte shown in its colour (unknown ids black),
/// the colours of BiomeDefinition.BiomeColors, for the ids it names.
/// </summary>
[CreateNodeMenu("Previewers/Biome Preview")]
public class PreviewNodeBiome : PreviewNodeSmall
{
    public static Dictionary<byte, Color32> BiomeColors = createColors();

    private static Dictionary<byte, Color32> createColors()
    {
        Dictionary<byte, Color32> colors = new Dictionary<byte, Color32>();
        for (int id = 0; id < BiomeDefinition.BiomeNames.Length; id++)
        {
            if (BiomeDefinition.BiomeNames[id] != null)
            {
                colors[(byte)id] = GameUtils.UIntToColor(BiomeDefinition.BiomeColors[id], false);
            }
        }
        return colors;
    }

    protected override Color32 GetColor(double _value)
    {
        Color32 color;
        return BiomeColors.TryGetValue((byte)_value, out color) ? color : new Color32(0, 0, 0, 255);
    }
}
