using System.Collections.Generic;
using UnityEngine;

// A body's physics: the colliders under its root.
public class PhysicsBodyInstance
{
	public Transform Root;

	public List<Collider> Colliders = new List<Collider>();

	public void BindColliders()
	{
		Colliders.Clear();
		if (Root != null)
		{
			Colliders.AddRange(Root.GetComponentsInChildren<Collider>(true));
		}
	}
}
