// Replacement for the node-graph library's port and menu attributes: [Input] / [Output] fields
// become the node's ports, CreateNodeMenu names the node in the create menu.
using System;

namespace XNode
{
	public enum ShowBackingValue
	{
		Never,
		Unconnected,
		Always
	}

	public enum ConnectionType
	{
		Multiple,
		Override
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class InputAttribute : Attribute
	{
		public ShowBackingValue backingValue;
		public ConnectionType connectionType;

		public InputAttribute(ShowBackingValue _backingValue = ShowBackingValue.Unconnected, ConnectionType _connectionType = ConnectionType.Multiple)
		{
			backingValue = _backingValue;
			connectionType = _connectionType;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class OutputAttribute : Attribute
	{
		public ShowBackingValue backingValue;
		public ConnectionType connectionType;
		public bool dynamicPortList;

		public OutputAttribute(ShowBackingValue _backingValue = ShowBackingValue.Never, ConnectionType _connectionType = ConnectionType.Multiple, bool _dynamicPortList = false)
		{
			backingValue = _backingValue;
			connectionType = _connectionType;
			dynamicPortList = _dynamicPortList;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class CreateNodeMenuAttribute : Attribute
	{
		public string menuName;

		public CreateNodeMenuAttribute(string _menuName)
		{
			menuName = _menuName;
		}
	}
}
