using System;
using System.Globalization;
using System.Xml;

/// <summary>
/// A prefab as world generation sees it, read from its plain definition under Data/Prefabs:
/// size, rotation to face north, height offset and where it may be placed.
/// </summary>
public class Prefab
{
	public PathAbstractions.AbstractedLocation location;

	public Vector3i size;

	public int rotationToFaceNorth;

	public int yOffset;

	/// <summary>
	/// Empty by default, so the getters never return null.
	/// </summary>
	private string[] allowedZones = new string[0];

	private string[] allowedTownships = new string[0];

	private string[] allowedBiomes = new string[0];

	public bool Load(string _name, bool _applyMapping, bool _fixChildblocks, bool _allowMissingBlocks)
	{
		location = PathAbstractions.GetLocation(PathAbstractions.PrefabsSearchPaths, _name);
		if (location.Type == PathAbstractions.EAbstractedLocationType.None)
		{
			Log.Error("Prefab " + _name + " not found");
			return false;
		}
		XmlDocument doc = new XmlDocument();
		doc.Load(location.FullPath);
		foreach (XmlNode node in doc.DocumentElement.ChildNodes)
		{
			XmlElement property = node as XmlElement;
			if (property == null || property.Name != "property")
			{
				continue;
			}
			string value = property.GetAttribute("value");
			// Unknown names are ignored; a repeated property keeps its last value.
			switch (property.GetAttribute("name"))
			{
				case "PrefabSize":
					string[] parts = value.Split(',');
					// "30, 12, 40" gives (30, 12, 40); fewer than three parts throws.
					size = new Vector3i(int.Parse(parts[0].Trim()), int.Parse(parts[1].Trim()), int.Parse(parts[2].Trim()));
					break;
				case "RotationToFaceNorth":
					rotationToFaceNorth = int.Parse(value, CultureInfo.InvariantCulture);
					break;
				case "YOffset":
					yOffset = int.Parse(value, CultureInfo.InvariantCulture);
					break;
				case "Zoning":
					allowedZones = splitLower(value);
					break;
				case "AllowedTownships":
					allowedTownships = splitLower(value);
					break;
				case "AllowedBiomes":
					allowedBiomes = splitLower(value);
					break;
			}
		}
		return true;
	}

	private static string[] splitLower(string _value)
	{
		// Empty entries are dropped before trimming, so "a, ,b" yields "a", "" and "b".
		string[] list = _value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < list.Length; i++)
		{
			list[i] = list[i].Trim().ToLowerInvariant();
		}
		return list;
	}

	/// <summary>
	/// The array itself, not a copy; changing it changes the prefab.
	/// </summary>
	public string[] GetAllowedZones()
	{
		return allowedZones;
	}

	public string[] GetAllowedTownships()
	{
		return allowedTownships;
	}

	public string[] GetAllowedBiomes()
	{
		return allowedBiomes;
	}
}
