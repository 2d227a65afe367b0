using System;
using System.Xml;

// Reads entityclasses.xml: each <entity_class name="..."> with <property name="..." value="..."/> children.
public class EntityClassesFromXml
{
	public static void Load(XmlFile _xmlFile)
	{
		// A class whose name repeats replaces the earlier one in EntityClass.list.
		foreach (XmlNode node in _xmlFile.XmlDoc.DocumentElement.ChildNodes)
		{
			XmlElement element = node as XmlElement;
			if (element == null || element.Name != "entity_class")
			{
				continue;
			}
			EntityClass ec = new EntityClass();
			ec.entityClassName = element.GetAttribute("name");
			foreach (XmlNode child in element.ChildNodes)
			{
				XmlElement property = child as XmlElement;
				if (property == null || property.Name != "property")
				{
					continue;
				}
				string value = property.GetAttribute("value");
				// Unknown property names are ignored. A missing value attribute arrives as an
				// empty string.
				switch (property.GetAttribute("name"))
				{
					case "Class":
						ec.classname = findType(value);
						break;
					case "Model":
						ec.modelType = findType(value);
						break;
					case "AvatarController":
						ec.avatarControllerType = findType(value);
						break;
					case "Archetype":
						ec.ArchetypeName = value;
						break;
					case "IsMale":
						ec.bIsMale = StringParsers.ParseBool(value);
						break;
					case "HasRagdoll":
						ec.HasRagdoll = StringParsers.ParseBool(value);
						break;
					case "RagdollOnDeathChance":
						ec.RagdollOnDeathChance = StringParsers.ParseFloat(value);
						break;
				}
			}
			EntityClass.list[EntityClass.FromString(ec.entityClassName)] = ec;
		}
	}

	private static Type findType(string _name)
	{
		// A name that is not assembly-qualified is found only in the calling assembly or mscorlib.
		// A type that is not found throws and stops the whole load.
		Type type = Type.GetType(_name);
		if (type == null)
		{
			throw new Exception("Entity class type '" + _name + "' not found");
		}
		return type;
	}
}
