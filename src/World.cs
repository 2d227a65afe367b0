using System.Collections.Generic;
using UnityEngine;

// The running game's world.
public class World
{
	public List<Entity> Entities = new List<Entity>();

	private int nextEntityId = 1;

	// The local player, the first EntityPlayerLocal among the entities.
	public EntityPlayerLocal GetPrimaryPlayer()
	{
		return (EntityPlayerLocal)Entities.Find(e => e is EntityPlayerLocal);
	}

	// This world is the game's own, not a client's copy of a server's.
	public bool IsRemote()
	{
		return false;
	}

	// Creates the entity its class names on a new object with the Graphics/Model node its model is built
	// under, and initialises it.
	public Entity SpawnEntity(int _entityClass, Vector3 _position)
	{
		EntityClass ec = EntityClass.list[_entityClass];
		GameObject go = new GameObject(ec.entityClassName);
		go.transform.position = _position;
		GameObject graphics = new GameObject("Graphics");
		graphics.transform.SetParent(go.transform, false);
		new GameObject("Model").transform.SetParent(graphics.transform, false);
		Entity entity = (Entity)go.AddComponent(ec.classname);
		entity.entityId = nextEntityId++;
		entity.world = this;
		entity.Init(_entityClass);
		Entities.Add(entity);
		return entity;
	}
}
