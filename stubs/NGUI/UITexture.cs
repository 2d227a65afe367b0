// Stand-in for the UI toolkit's (NGUI) UITexture: a widget showing part (uvRect) of a texture with its material; draws nothing.
using UnityEngine;

public class UITexture : MonoBehaviour
{
	public Texture mainTexture;

	public Material material = new Material();

	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);

	public bool isDirty;

	public void SetDirty()
	{
		isDirty = true;
	}

	// Rebuilds the widget's geometry, which here only clears the dirty mark.
	public void InternalUpdate()
	{
		isDirty = false;
	}
}
