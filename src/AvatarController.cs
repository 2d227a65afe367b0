using UnityEngine;

// Drives an entity's body animation.
public abstract class AvatarController : MonoBehaviour
{
	public virtual void SetCrouching(bool _bEnable)
	{
	}
}
