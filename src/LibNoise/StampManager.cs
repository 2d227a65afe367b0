using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace LibNoise
{
    /// <summary>
    /// Holds the terrain stamps: square height maps (0..1, from the red channel) read from the
    /// images in Data/Stamps, keyed by lower-case file name without extension.
    /// </summary>
    public static class StampManager
    {
        public class StampData
        {
            public string Name;
            public float[,] Data;
        }

        public static Dictionary<string, StampData> AllStamps;

        public static void LoadStamps()
        {
            Dictionary<string, StampData> stamps = new Dictionary<string, StampData>();
            string folder = Utils.GetGameDir("Data/Stamps");
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder))
                {
                    string ext = Path.GetExtension(file).ToLower();
                    if (ext != ".png" && ext != ".jpg")
                    {
                        continue;
                    }
                    // The 1x1 size is replaced: LoadImage resizes the texture to the image.
                    Texture2D tex = new Texture2D(1, 1);
                    tex.LoadImage(File.ReadAllBytes(file));
                    if (tex.width != tex.height)
                    {
                        Log.Warning("Stamp " + file + " is not square (" + tex.width + "x" + tex.height + "), skipped");
                        continue;
                    }
                    StampData stamp = new StampData();
                    stamp.Name = Path.GetFileNameWithoutExtension(file).ToLower();
                    stamp.Data = new float[tex.width, tex.height];
                    for (int x = 0; x < tex.width; x++)
                    {
                        for (int y = 0; y < tex.height; y++)
                        {
                            // Unity's pixel origin is bottom-left, so Data[x, 0] is the bottom
                            // row.
                            stamp.Data[x, y] = tex.GetPixel(x, y).r;
                        }
                    }
                    // Names that differ only by case or extension collide, e.g. a.png and A.jpg;
                    // the file read last wins.
                    stamps[stamp.Name] = stamp;
                }
            }
            else
            {
                Log.Warning("No stamps folder at " + folder);
            }
            // Replaced as a whole; with no folder this is an empty dictionary, not null.
            AllStamps = stamps;
            Log.Out("Loaded " + stamps.Count + " stamps");
        }

        public static void UnloadStamps()
        {
            AllStamps = null;
        }
    }
}
