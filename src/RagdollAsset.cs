using UnityEngine;

// Describes a body's ragdoll; the blank asset gives the hip one body and one collider.
public class RagdollAsset : ScriptableObject
{
	public void AddRagdollComponents(Transform _hip)
	{
		_hip.gameObject.AddComponent<Rigidbody>();
		_hip.gameObject.AddComponent<Collider>();
	}
}
