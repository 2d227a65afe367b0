using UnityEngine;

// The model component of an entity: it builds the entity's body under Graphics/Model, switches first and
// third person, shows and hides it, and adds its avatar controller.
public abstract class EModelStandard : MonoBehaviour
{
	protected Entity entity;

	protected float ragdollChance;

	protected bool bHasRagdoll;

	protected Transform modelTransformParent;

	protected string modelName;

	protected bool visible = true;

	protected bool didRagdoll;

	public bool IsFPV;

	public AvatarController avatarController;

	public abstract void Init(World _world, Entity _entity);

	protected abstract void createModel(World _world, EntityClass _ec);

	protected virtual void Update()
	{
	}

	public Transform GetModelTransform()
	{
		return modelTransformParent != null ? modelTransformParent.Find(modelName) : null;
	}

	public void SwitchModelAndView(bool _bFPV, bool _bMale)
	{
		IsFPV = _bFPV;
	}

	// Hides or shows the body's renderers.
	public virtual void SetVisible(bool _bVisible, bool _isOnlyMesh = false)
	{
		visible = _bVisible;
		Transform model = GetModelTransform();
		if (model != null)
		{
			foreach (Renderer renderer in model.GetComponentsInChildren<Renderer>(true))
			{
				renderer.enabled = _bVisible;
			}
		}
	}

	protected void createAvatarController(EntityClass _ec)
	{
		avatarController = (AvatarController)transform.gameObject.AddComponent(_ec.avatarControllerType);
	}

	protected void AddIKController()
	{
		Transform model = GetModelTransform();
		if (model != null && model.GetComponent<IKController>() == null)
		{
			model.gameObject.AddComponent<IKController>();
		}
	}

	public virtual Transform GetHitTransform(DamageSource _damageSource)
	{
		Transform model = GetModelTransform();
		string hitTransformName = _damageSource.getHitTransformName();
		return model != null && hitTransformName != null ? model.FindInChilds(hitTransformName) : null;
	}

	// The base model keeps no pose to put back; EModelUMA adds its avatar's ragdoll parts.
	protected virtual void restoreTPose(PhysicsBodyInstance _physicsBody)
	{
	}

	public void DoRagdoll(DamageResponse _dmResponse, float _stunTime)
	{
		didRagdoll = true;
	}
}
