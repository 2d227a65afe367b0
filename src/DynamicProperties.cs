using System.Collections.Generic;
using System.IO;
using System.Security;

/// <summary>
/// Named string values, saved as an XML file of property elements.
/// </summary>
public class DynamicProperties
{
	public Dictionary<string, string> Values = new Dictionary<string, string>();

	public void Save(string _rootNodeName, string _path, string _fileName)
	{
		// Overwrites the file if it exists. The root name is written without escaping, so it must
		// be a valid element name.
		using (StreamWriter sw = new StreamWriter(_path + "/" + _fileName + ".xml"))
		{
			sw.WriteLine("<" + _rootNodeName + ">");
			foreach (KeyValuePair<string, string> pair in Values)
			{
				// Escaping keeps quotes, ampersands and angle brackets in names or values from
				// breaking the attributes.
				sw.WriteLine(string.Format("    <property name=\"{0}\" value=\"{1}\"/>", SecurityElement.Escape(pair.Key), SecurityElement.Escape(pair.Value)));
			}
			sw.WriteLine("</" + _rootNodeName + ">");
		}
	}
}
