using System;
using System.Xml;

// Reads Data/Config/blocks.xml: each <block> gets the next id from 1 on and an item class of the
// same name.
public static class BlocksFromXml
{
	public static void CreateBlocks(XmlFile _xml)
	{
		// Both tables are created fresh on every call. Index 0 is never filled, so ids run from 1
		// to ItemsStartHere - 1.
		Block.list = new Block[Block.ItemsStartHere];
		ItemClass.list = new ItemClass[Block.ItemsStartHere];
		int id = 1;
		foreach (XmlNode node in _xml.XmlDoc.DocumentElement.ChildNodes)
		{
			XmlElement element = node as XmlElement;
			// Elements other than <block> are skipped without using up an id.
			if (element == null || element.Name != "block")
			{
				continue;
			}
			// Blocks beyond the last free id are dropped after one error.
			if (id >= Block.ItemsStartHere)
			{
				Log.Error("blocks.xml: more than " + (Block.ItemsStartHere - 1) + " blocks");
				break;
			}
			Block block = new Block();
			block.Name = element.GetAttribute("name");
			block.CreativeMode = ItemClassesFromXml.ParseCreativeMode(element);
			string tags = element.GetAttribute("tags");
			// A missing or empty tags attribute gives null, not an empty array.
			block.FilterTags = tags.Length > 0 ? tags.Split(',') : null;
			block.SortOrder = ItemClassesFromXml.ParseInt(element, "sort", 0);
			Block.list[id] = block;
			ItemClass itemClass = new ItemClass();
			itemClass.Name = block.Name;
			itemClass.CreativeMode = block.CreativeMode;
			itemClass.SortOrder = block.SortOrder;
			itemClass.Stacknumber = new DataItem<int>(ItemClassesFromXml.ParseInt(element, "stack", 1));
			ItemClass.list[id] = itemClass;
			id++;
		}
	}
}
