/*
 * A preview node whose texture size is forced to 8192 before each base update.
 */
using UnityEngine;
using XNode;
using UnityEngine.SceneManagement;

[CreateNodeMenu("Previewers/PNG Output")]
public class PNGOutputNode : PreviewNodeSmall
{
    public string FileName = "TGN_Output";

    public override void UpdateTexture()
    {
        PreviewTextureSize = 8192;
        base.UpdateTexture();
    }
}
