/*
 * Every frame, forces each colored material on the first skinned mesh under the avatar node back
 * to white, and exposes the preview camera's render texture.
 */
using System.Collections.Generic;
using UnityEngine;

public class UMAPlayerPreviewBuilder : MonoBehaviour
{
	protected void Awake()
	{
		this.avatarNode = base.transform.Find("AvatarNode");
		this.matList = new List<Material>();
	}

	protected void Start()
	{
		this.ResetMainColor();
	}

	protected void Update()
	{
		this.ResetMainColor();
	}

	protected void ResetMainColor()
	{
		// Nothing happens until a model has been attached under the avatar node.
		if (this.avatarNode.childCount > 0)
		{
			SkinnedMeshRenderer skinnedRenderer = this.avatarNode.GetComponentInChildren<SkinnedMeshRenderer>();
			if (skinnedRenderer != null)
			{
				for (int i = 0; i < skinnedRenderer.materials.Length; i++)
				{
					if (skinnedRenderer.materials[i].HasProperty("_Color"))
					{
						// Materials that are already white are skipped, so their color is not
						// reassigned.
						if (skinnedRenderer.materials[i].color == Color.white)
						{
							continue;
						}
						skinnedRenderer.materials[i].color = Color.white;
					}
				}
			}
		}
	}

	public UnityEngine.Texture GetTexture()
	{
		return base.transform.Find("CameraNode").GetComponent<Camera>().targetTexture;
	}

	/// <summary>
	/// Looked up once in Awake; ResetMainColor reads it from Start onward, so the child must exist
	/// by then.
	/// </summary>
	private Transform avatarNode;

	private List<Material> matList;
}
