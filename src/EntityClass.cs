using System;
using System.Collections.Generic;
using UnityEngine;

// One kind of entity, read from entityclasses.xml: the entity class to create, its model and avatar
// controller, and the look it takes.
public class EntityClass
{
	public static Dictionary<int, EntityClass> list = new Dictionary<int, EntityClass>();

	public string entityClassName;

	public Type classname;

	public Type modelType;

	public Type avatarControllerType;

	public string ArchetypeName;

	public bool bIsMale;

	public bool HasRagdoll;

	public float RagdollOnDeathChance;

	public Transform mesh;

	public static int FromString(string _entityClassName)
	{
		return _entityClassName.GetHashCode();
	}
}
