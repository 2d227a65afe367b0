using System.IO;
using System.Xml;

public class XmlFile
{
	public XmlDocument XmlDoc;

	public string Filename;

	public XmlFile(string _name) : this(Utils.GetGameDir("Data/Config"), _name)
	{
	}

	public XmlFile(string _directory, string _name)
	{
		Filename = _name.EndsWith(".xml") ? _name : _name + ".xml";
		string path = _directory + "/" + Filename;
		if (!File.Exists(path))
		{
			throw new FileNotFoundException("No xml file " + Filename, path);
		}
		XmlDoc = new XmlDocument();
		XmlDoc.Load(path);
	}
}
