using System.Collections.Generic;
using UnityEngine;

// Holds the targets for a body's hands and feet that EntityAlive.SetIKTargets hands it (a vehicle's).
public class IKController : MonoBehaviour
{
	public class Target
	{
	}

	public List<Target> targets = new List<Target>();
}
