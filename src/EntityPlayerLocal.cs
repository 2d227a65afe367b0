using UnityEngine;

public class EntityPlayerLocal : EntityPlayer
{
	public override void Init(int _entityClass)
	{
		// The local profile is loaded before the base Init runs.
		playerProfile = PlayerProfile.LoadLocalProfile();
		base.Init(_entityClass);
	}

	public void SetModelLayer(int _layerId, bool _force)
	{
		Transform model = emodel.GetModelTransform();
		if (model != null)
		{
			// Passing true includes inactive children, and the model root itself is in the list.
			// Without a model, nothing changes.
			foreach (Transform t in model.GetComponentsInChildren<Transform>(true))
			{
				t.gameObject.layer = _layerId;
			}
		}
	}
}
