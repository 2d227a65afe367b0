using UnityEngine;

// An off-screen camera rig: a parent object holding a camera that renders into its own texture, and a light.
public class RenderTextureSystem
{
	public GameObject ParentGO;

	public GameObject CameraGO;

	public GameObject LightGO;

	public RenderTexture RenderTexture;

	public RenderTextureSystem(string _name, Vector2i _size)
	{
		this.ParentGO = new GameObject(_name);
		this.CameraGO = new GameObject("Camera");
		this.CameraGO.transform.SetParent(this.ParentGO.transform, false);
		this.LightGO = new GameObject("Light");
		this.LightGO.transform.SetParent(this.ParentGO.transform, false);
		this.RenderTexture = new RenderTexture(_size.x, _size.y, 24);
		Camera camera = this.CameraGO.AddComponent<Camera>();
		camera.orthographic = true;
		camera.targetTexture = this.RenderTexture;
	}
}
