using UnityEngine;

// The avatar controller of a character body: it sets the body animator's parameters.
public class AvatarCharacterController : AvatarController
{
	public class BodyAnimator
	{
		public Animator Animator;
	}

	public BodyAnimator CharacterBody = new BodyAnimator();

	public override void SetCrouching(bool _bEnable)
	{
		if (CharacterBody.Animator != null)
		{
			CharacterBody.Animator.SetBool("IsCrouching", _bEnable);
		}
	}
}
