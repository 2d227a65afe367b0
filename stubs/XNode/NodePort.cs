// Replacement for the node-graph library's NodePort: one [Input] or [Output] field of a node and
// its connections to ports of other nodes.
using System;
using System.Collections.Generic;

namespace XNode
{
	public class NodePort
	{
		public enum IO
		{
			Input,
			Output
		}

		private readonly List<NodePort> connections = new List<NodePort>();

		public NodePort(string _fieldName, IO _direction, ConnectionType _connectionType, Node _node)
		{
			fieldName = _fieldName;
			direction = _direction;
			connectionType = _connectionType;
			node = _node;
		}

		public string fieldName { get; private set; }

		public IO direction { get; private set; }

		public ConnectionType connectionType { get; private set; }

		public Node node { get; private set; }

		public bool IsInput => direction == IO.Input;

		public bool IsOutput => direction == IO.Output;

		public int ConnectionCount => connections.Count;

		// The first connected port, or null.
		public NodePort Connection => connections.Count > 0 ? connections[0] : null;

		public NodePort GetConnection(int _index)
		{
			return connections[_index];
		}

		// Links an output to an input (either side may call it); an Override port drops its old
		// links first. Both nodes then get OnCreateConnection(output, input).
		public void Connect(NodePort _port)
		{
			if (_port == null || _port == this || connections.Contains(_port))
			{
				return;
			}
			if (_port.direction == direction)
			{
				throw new ArgumentException("Cannot connect two " + direction + " ports: " + fieldName + " and " + _port.fieldName);
			}
			if (connectionType == ConnectionType.Override)
			{
				ClearConnections();
			}
			if (_port.connectionType == ConnectionType.Override)
			{
				_port.ClearConnections();
			}
			connections.Add(_port);
			_port.connections.Add(this);
			NodePort from = IsOutput ? this : _port;
			NodePort to = IsOutput ? _port : this;
			from.node.OnCreateConnection(from, to);
			to.node.OnCreateConnection(from, to);
		}

		public void Disconnect(NodePort _port)
		{
			if (!connections.Remove(_port))
			{
				return;
			}
			_port.connections.Remove(this);
		}

		public void ClearConnections()
		{
			while (connections.Count > 0)
			{
				Disconnect(connections[0]);
			}
		}
	}
}
