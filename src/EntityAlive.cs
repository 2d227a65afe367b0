using System.Collections.Generic;

public class EntityAlive : Entity
{
	public int Health = 100;

	public bool IsCrouching;

	public Inventory inventory = new Inventory();

	public override bool IsDead()
	{
		return Health <= 0;
	}

	// Nothing here plays a vehicle pose or moves the body to IK targets.
	public void SetMinibikeAnimation(string _animSuffix, bool _isPlaying)
	{
	}

	public void SetIKTargets(List<IKController.Target> _targets)
	{
	}

	// No equipment is worn here, so there are no equipment transforms to move to the new skeleton.
	public void ReassignEquipmentTransforms()
	{
	}
}
