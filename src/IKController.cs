using System.Collections.Generic;
using UnityEngine;

// Puts a body's hands and feet on targets (a vehicle's handles and pedals).
public class IKController : MonoBehaviour
{
	public class Target
	{
	}

	public List<Target> targets = new List<Target>();
}
