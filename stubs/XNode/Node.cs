// Replacement for the node-graph library's Node: an asset in a graph whose [Input] / [Output]
// fields are its ports; the graph creates it, builds the ports and calls Init.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace XNode
{
	public abstract class Node : ScriptableObject
	{
		public NodeGraph graph;

		private readonly List<NodePort> ports = new List<NodePort>();

		public IEnumerable<NodePort> Inputs => ports.FindAll(p => p.IsInput);

		public IEnumerable<NodePort> Outputs => ports.FindAll(p => p.IsOutput);

		protected virtual void Init()
		{
		}

		public virtual object GetValue(NodePort port)
		{
			Debug.LogWarning("No GetValue(NodePort port) override defined for " + GetType());
			return null;
		}

		public virtual void OnCreateConnection(NodePort from, NodePort to)
		{
		}

		public virtual void OnRemoveNode()
		{
		}

		public virtual string GetTooltip()
		{
			return null;
		}

		public NodePort GetInputPort(string _fieldName)
		{
			return ports.Find(p => p.IsInput && p.fieldName == _fieldName);
		}

		public NodePort GetOutputPort(string _fieldName)
		{
			return ports.Find(p => p.IsOutput && p.fieldName == _fieldName);
		}

		// Called by the graph when the node is added (the library does this on enable).
		internal void Initialize()
		{
			ports.Clear();
			foreach (FieldInfo field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				InputAttribute input = field.GetCustomAttribute<InputAttribute>(true);
				if (input != null)
				{
					ports.Add(new NodePort(field.Name, NodePort.IO.Input, input.connectionType, this));
				}
				OutputAttribute output = field.GetCustomAttribute<OutputAttribute>(true);
				if (output != null)
				{
					ports.Add(new NodePort(field.Name, NodePort.IO.Output, output.connectionType, this));
				}
			}
			Init();
		}
	}
}
