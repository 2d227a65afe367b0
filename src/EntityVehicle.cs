using System.Collections.Generic;

// A vehicle entity: the entities sitting on it, by seat, and its vehicle data.
public class EntityVehicle : Entity
{
	public List<Entity> AttachedEntities = new List<Entity>();

	private readonly Vehicle vehicle = new Vehicle();

	public int FindAttachSlot(Entity _entity)
	{
		return AttachedEntities.IndexOf(_entity);
	}

	public Vehicle GetVehicle()
	{
		return vehicle;
	}
}
