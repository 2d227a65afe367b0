using UnityEngine;

public class Entity : MonoBehaviour
{
	public int entityId;

	public int entityClass;

	public World world;

	public bool isEntityRemote;

	public Entity AttachedToEntity;

	public GameRandom rand;

	public EModelStandard emodel;

	public virtual void Init(int _entityClass)
	{
		entityClass = _entityClass;
		// Seeded with entityId, so entityId has to be set before Init, and equal ids give equal
		// random sequences.
		rand = new GameRandom(entityId);
		// The model type must derive from EModelStandard, or this cast throws. world must also be
		// set before Init, since the model receives it.
		emodel = (EModelStandard)gameObject.AddComponent(EntityClass.list[_entityClass].modelType);
		emodel.Init(world, this);
	}

	public virtual bool IsDead()
	{
		return false;
	}
}
