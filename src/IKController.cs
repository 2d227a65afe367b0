using UnityEngine;

// The IK component of a body; its targets (a vehicle's handles and pedals) are not kept here.
public class IKController : MonoBehaviour
{
	public class Target
	{
	}
}
