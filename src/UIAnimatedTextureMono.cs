/*
 * Plays a sprite-sheet animation on this GameObject's UITexture by moving its uvRect across a grid
 * of equal frames at 16 frames per second. Start derives the grid size once, and Update advances a
 * fractional frame index.
 */
using UnityEngine;

public class UIAnimatedTextureMono : MonoBehaviour
{
    protected void Start()
    {
        output = base.GetComponent<UITexture>();
        // Integer division drops leftover pixels, so a 512-wide texture with 128-pixel frames
        // gives 4 columns. A zero frame size throws.
        uvAnimationTileX = output.mainTexture.width / SingleFrameWidth;
        uvAnimationTileY = output.mainTexture.height / SingleFrameHeight;
    }

    protected void Update()
    {
        index += 16f * Time.deltaTime;
        // Wraps over the whole grid, so with 4×2 frames an index of 8.3 becomes 0.3.
        index %= uvAnimationTileX * uvAnimationTileY;
        Vector2 frameSize = new Vector2(1f / uvAnimationTileX, 1f / uvAnimationTileY);
        int column = (int)(index % uvAnimationTileX);
        // With 4 columns, an index of 5.7 gives column 1 and row 1, which is a UV offset of (0.25,
        // 0.5).
        int row = (int)(index / uvAnimationTileX);
        Vector2 offset = new Vector2(column * frameSize.x, row * frameSize.y);
        Rect r = new Rect(offset.x, offset.y, frameSize.x, frameSize.y);
        output.uvRect = r;
        output.material.mainTextureOffset = Vector2.zero;
        output.material.mainTextureScale = Vector2.one;
        output.SetDirty();
        output.InternalUpdate();
    }

    public int SingleFrameWidth;

    public int SingleFrameHeight;

    public Texture2D inputTexture;

    private UITexture output;

    private float uvAnimationTileX;

    private float uvAnimationTileY;

    private float index;
}
