using UnityEngine;

// Keeps the character screen's camera on its target, the character being edited.
public class CameraTrack : MonoBehaviour
{
	public Transform target;
}
