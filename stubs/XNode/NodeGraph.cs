// Replacement for the node-graph library's NodeGraph: the asset that holds the nodes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace XNode
{
	public abstract class NodeGraph : ScriptableObject
	{
		public List<Node> nodes = new List<Node>();

		public T AddNode<T>() where T : Node
		{
			return AddNode(typeof(T)) as T;
		}

		public virtual Node AddNode(Type _type)
		{
			Node node = (Node)CreateInstance(_type);
			node.name = _type.Name;
			node.graph = this;
			nodes.Add(node);
			node.Initialize();
			return node;
		}
	}
}
