using UnityEngine;

// A view showing a texture (e.g. a camera's render texture) at its size in pixels.
public class XUiV_Texture : XUiView
{
	public Vector2i Size;

	public Texture Texture;

	public XUiV_Texture(string _id) : base(_id)
	{
	}

	// Applies the view's settings to its widget; nothing is drawn here, so there is nothing to apply.
	public void UpdateData()
	{
	}
}
