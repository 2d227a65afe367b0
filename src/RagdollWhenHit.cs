using UnityEngine;

// Sits on a ragdoll bone to pass hits on to its body.
public class RagdollWhenHit : MonoBehaviour
{
}
