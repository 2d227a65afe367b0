using UnityEngine;

// Holds the character screen camera's target, the character being edited.
public class CameraTrack : MonoBehaviour
{
	public Transform target;
}
