using System;
using System.Collections.Generic;
using System.Xml;

// Reads Data/Config/items.xml: each <item> gets the next item type from Block.ItemsStartHere on.
public static class ItemClassesFromXml
{
	public static void CreateItemClasses(XmlFile _xml)
	{
		List<ItemClass> items = new List<ItemClass>();
		foreach (XmlNode node in _xml.XmlDoc.DocumentElement.ChildNodes)
		{
			XmlElement element = node as XmlElement;
			if (element == null || element.Name != "item")
			{
				continue;
			}
			ItemClass itemClass = new ItemClass();
			itemClass.Name = element.GetAttribute("name");
			itemClass.CreativeMode = ItemClassesFromXml.ParseCreativeMode(element);
			string groups = element.GetAttribute("groups");
			// Without this check an empty attribute would split into one empty group.
			itemClass.Groups = groups.Length > 0 ? groups.Split(',') : new string[0];
			itemClass.SortOrder = ItemClassesFromXml.ParseInt(element, "sort", 0);
			itemClass.Stacknumber = new DataItem<int>(ItemClassesFromXml.ParseInt(element, "stack", 1));
			items.Add(itemClass);
		}
		// Keeps the entries below ItemsStartHere and drops any beyond the new end; e.g.
		// ItemsStartHere 100 and 3 items give length 103, slots 100 to 102.
		Array.Resize(ref ItemClass.list, Block.ItemsStartHere + items.Count);
		for (int i = 0; i < items.Count; i++)
		{
			ItemClass.list[Block.ItemsStartHere + i] = items[i];
		}
	}

	// The "creative" attribute names an EnumCreativeMode; without it the entry is for players.
	public static EnumCreativeMode ParseCreativeMode(XmlElement _element)
	{
		return EnumUtils.Parse<EnumCreativeMode>(_element.GetAttribute("creative"), EnumCreativeMode.Player, true);
	}

	public static int ParseInt(XmlElement _element, string _name, int _default)
	{
		string value = _element.GetAttribute(_name);
		// A missing attribute gives the default; a non-number throws.
		return value.Length > 0 ? int.Parse(value) : _default;
	}
}
