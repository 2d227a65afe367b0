using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using XNode;

[CreateNodeMenu(null)]
public class BaseRWGNode : Node
{

    [NonSerialized]
    public bool UpdatedThisFrame = false;

    public virtual void OnValueChange()
    {
        // Walks every node reachable downstream of this one and calls UpdateValues on each, so
        // edits reach the whole chain, not just direct children.
        Stack<Node> nodesToVisit = new Stack<Node>();
        Dictionary<Node, bool> visited = new Dictionary<Node, bool>();

        nodesToVisit.Push(this);
        // DFS
        while (nodesToVisit.Count != 0)
        {

            // A node reachable by two paths can be pushed twice before it is popped, so it may be
            // updated more than once per call.
            Node node = nodesToVisit.Pop();
            //Mark visited
            if (!visited.ContainsKey(node) || !visited[node])
                visited[node] = true;

            // Check outputs
            foreach (NodePort output in node.Outputs)
            {
                // Skips null entries in the outputs list.
                if (output is null)
                    continue;

                // Get all connections of node
                for (int connectionIndex = 0; connectionIndex < output.ConnectionCount; connectionIndex++)
                {
                    NodePort connection = output.GetConnection(connectionIndex);
                    // Get node on port
                    Node connectedNode = connection.node;
                    // A connection can point at a removed node; skipping it keeps the walk going.
                    if (connectedNode == null)
                        continue;
                    // If unvisited, check the node out
                    if (!visited.ContainsKey(connectedNode) || !visited[connectedNode])
                        nodesToVisit.Push(connectedNode);
                }

            }

            // The as-cast assumes every reachable node derives from BaseRWGNode.
            if (node != null)
                (node as BaseRWGNode).UpdateValues();
        }

        // After the walk, a second pass runs through TriggerUpdate.
        TriggerUpdate();
    }

    public virtual void Reset()
    {
    }

    /// <summary>
    /// Called when this node is destroyed.
    /// </summary>
    public override void OnRemoveNode()
    {
        base.OnRemoveNode();
    }

    /// <summary>
    /// Tells all nodes dependent on this node that they need to update
    /// </summary>
    public virtual void TriggerUpdate()
    {
        OnTriggerUpdate();

        foreach (NodePort output in Outputs)
        {
            // Every connection of the output is followed, so all targets of a Multiple output
            // update.
            for (int i = 0; output != null && i < output.ConnectionCount; i++)
                if (output.GetConnection(i) != null && output.GetConnection(i).node as BaseRWGNode != null)
                {
                    (output.GetConnection(i).node as BaseRWGNode).TriggerUpdate();
                }
        }
    }

    /// <summary>
    /// Gets called whenever any input nodes are modified, updates this node to trigger any derived class updates
    /// </summary>
    public virtual void OnTriggerUpdate()
    {
        UpdateValues();
    }

    public override void OnCreateConnection(NodePort from, NodePort to)
    {
        base.OnCreateConnection(from, to);
        // A new link can change what inputs resolve to, so downstream nodes refresh at once.
        TriggerUpdate();
    }

    public virtual void UpdateValues()
    {
    }

    public virtual StringBuilder WriteXML(StringBuilder _sb)
    {
        return _sb;
    }
}
