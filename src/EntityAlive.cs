using System.Collections.Generic;
using UnityEngine;

public class EntityAlive : Entity
{
	public int Health = 100;

	public bool IsCrouching;

	public Inventory inventory = new Inventory();

	public string MinibikeAnimation;

	public override bool IsDead()
	{
		return Health <= 0;
	}

	// Keeps the vehicle pose to play, or none when _isPlaying is false.
	public void SetMinibikeAnimation(string _animSuffix, bool _isPlaying)
	{
		MinibikeAnimation = _isPlaying ? _animSuffix : null;
	}

	public void SetIKTargets(List<IKController.Target> _targets)
	{
		Transform model = emodel.GetModelTransform();
		IKController ik = model != null ? model.GetComponent<IKController>() : null;
		if (ik != null)
		{
			ik.targets = _targets;
		}
	}

	// No equipment is worn here, so there are no equipment transforms to move to the new skeleton.
	public void ReassignEquipmentTransforms()
	{
	}
}
