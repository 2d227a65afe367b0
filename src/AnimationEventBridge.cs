using UnityEngine;

// Sits on a body model to pass the animations' events to its entity; no animation here sends any.
public class AnimationEventBridge : MonoBehaviour
{
}
