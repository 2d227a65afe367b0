using System.Collections.Generic;
using UnityEngine;

// Token: 0x02000787 RID: 1927
public class UMAPlayerPreviewBuilder : MonoBehaviour
{
	// Token: 0x06003B92 RID: 15250 RVA: 0x0017BFAD File Offset: 0x0017A1AD
	protected void Awake()
	{
		// Start and every Update read avatarNode, so a child named AvatarNode must exist.
		this.avatarNode = base.transform.Find("AvatarNode");
		this.matList = new List<Material>();
	}

	// Token: 0x06003B93 RID: 15251 RVA: 0x0017BFDB File Offset: 0x0017A1DB
	protected void Start()
	{
		this.ResetMainColor();
	}

	// Token: 0x06003B94 RID: 15254 RVA: 0x0017BFE3 File Offset: 0x0017A1E3
	protected void Update()
	{
		// Reapplied every frame so a tint set elsewhere on the model is undone.
		this.ResetMainColor();
	}

	// Token: 0x06003B95 RID: 15253 RVA: 0x0017BFEC File Offset: 0x0017A1EC
	protected void ResetMainColor()
	{
		// Nothing to reset until a model sits under AvatarNode.
		if (this.avatarNode.childCount > 0)
		{
			// Only the first skinned mesh found is touched.
			SkinnedMeshRenderer component = this.avatarNode.GetComponentInChildren<SkinnedMeshRenderer>();
			if (component != null)
			{
				for (int i = 0; i < component.materials.Length; i++)
				{
					if (component.materials[i].HasProperty("_Color"))
					{
						if (component.materials[i].color == Color.white)
						{
							continue;
						}
						component.materials[i].color = Color.white;
					}
				}
			}
		}
	}

	// Token: 0x06003B96 RID: 15254 RVA: 0x0017C075 File Offset: 0x0017A275
	public UnityEngine.Texture GetTexture()
	{
		// Needs a CameraNode child with a Camera; the result is null when that camera renders to
		// the screen.
		return base.transform.Find("CameraNode").GetComponent<Camera>().targetTexture;
	}

	// Token: 0x04002EC2 RID: 11970
	private Transform avatarNode;

	// Token: 0x04002EC3 RID: 11971
	private List<Material> matList;
}
