using System.Collections.Generic;
using System.Collections.ObjectModel;

public class ClientInfoCollection
{
	private readonly List<ClientInfo> list = new List<ClientInfo>();

	public readonly ReadOnlyCollection<ClientInfo> List;

	public ClientInfoCollection()
	{
		// A live view: it shows later Adds and Removes, and enumerating it while the list changes
		// throws.
		List = list.AsReadOnly();
	}

	public void Add(ClientInfo _cInfo)
	{
		list.Add(_cInfo);
	}

	public void Remove(ClientInfo _cInfo)
	{
		list.Remove(_cInfo);
	}
}
