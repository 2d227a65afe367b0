using System.Collections.Generic;
using System.IO;

/// <summary>
/// The prefabs of a world: loads each prefab once, hands out instance ids and writes the placed
/// instances to prefabs.xml.
/// </summary>
public class DynamicPrefabDecorator
{
	private readonly Dictionary<string, Prefab> prefabs = new Dictionary<string, Prefab>();

	private readonly List<PrefabInstance> allPrefabs = new List<PrefabInstance>();

	private int nextId;

	public Prefab GetPrefab(string _name, bool _applyMapping, bool _fixChildblocks, bool _allowMissingBlocks)
	{
		lock (prefabs)
		{
			Prefab prefab;
			// Failed loads are cached as null too, so a missing prefab is not loaded again and
			// returns null each time.
			if (!prefabs.TryGetValue(_name, out prefab))
			{
				prefab = new Prefab();
				if (!prefab.Load(_name, _applyMapping, _fixChildblocks, _allowMissingBlocks))
				{
					prefab = null;
				}
				prefabs[_name] = prefab;
			}
			return prefab;
		}
	}

	public int GetNextId()
	{
		// Ids start at 0 and increase by one per call.
		return nextId++;
	}

	public void AddPrefab(PrefabInstance _prefabInstance, bool _bSetupPrefab)
	{
		allPrefabs.Add(_prefabInstance);
	}

	public void Save(string _path)
	{
		// Replaces any prefabs.xml already in the folder.
		using (StreamWriter sw = new StreamWriter(_path + "/prefabs.xml"))
		{
			sw.WriteLine("<prefabs>");
			foreach (PrefabInstance pi in allPrefabs)
			{
				sw.WriteLine(string.Format("    <decoration type=\"model\" name=\"{0}\" position=\"{1},{2},{3}\" rotation=\"{4}\"/>", pi.location.Name, pi.boundingBoxPosition.x, pi.boundingBoxPosition.y, pi.boundingBoxPosition.z, pi.rotation));
			}
			sw.WriteLine("</prefabs>");
		}
	}
}
