/*
 * Editor test node that lays a road across a connected socket grid. When CreateRoad is set and the
 * grid has data, UpdateValues strips Road and the chosen flag from every socket. It then asks
 * SocketUtils.CreatePath for a route between the two positions scaled to grid cells and flags each
 * socket on the route. Finally it clears CreateRoad, so later updates do not lay the road again.
 */
using System.Collections.Generic;
using UnityEngine;
using XNode;

[CreateNodeMenu("Utils/Socket Road Creation Tester")]
public class RoadCreationTestNode : BaseRWGNode
{
	[Input(ShowBackingValue.Always, ConnectionType.Multiple)]
	public SocketGridNode Module;
	public Vector2 StartPosition = Vector2.zero;
	public Vector2 EndPosition = Vector2.zero;
	public bool CreateRoad;
	public WorldGenerationEngine.Socket.TypeFlags RoadFlag = WorldGenerationEngine.Socket.TypeFlags.Highway;

	public override void OnCreateConnection(NodePort from, NodePort to)
	{
		base.OnCreateConnection(from, to);
		UpdateValues();
	}

	public override void UpdateValues()
	{
		foreach (NodePort input in Inputs)
		{
			if (input.Connection != null && input.fieldName == "Module")
			{
				Module = input.Connection.node as SocketGridNode;
			}
		}
		if (!CreateRoad || Module == null || !Module.HasData)
		{
			return;
		}
		for (int i = 0; i < Module.SocketData.GetLength(0); i++)
		{
			for (int j = 0; j < Module.SocketData.GetLength(1); j++)
			{
				// Both flags are cleared first, so only the new route carries them.
				Module.SocketData[i, j].RemoveFlag(WorldGenerationEngine.Socket.TypeFlags.Road);
				Module.SocketData[i, j].RemoveFlag(RoadFlag);
			}
		}
		// Positions are divided by 8 to match the 8-unit sockets, as in GetSocketByWorldPosition.
		List<Vector2i> path = WorldGenerationEngine.SocketUtils.CreatePath(Module.SocketData, new Vector2i(StartPosition) / 8, new Vector2i(EndPosition) / 8, RoadFlag);
		if (path.Count == 0)
		{
			// An empty path only logs an error; the loop below then does nothing and CreateRoad is
			// still cleared.
			UnityEngine.Debug.LogError("No road created!");
		}
		for (int i = 0; i < path.Count; i++)
		{
			WorldGenerationEngine.Socket socket = Module.GetSocketByGridPos(path[i].x, path[i].y);
			socket.AddFlag(WorldGenerationEngine.Socket.TypeFlags.Road);
			socket.AddFlag(RoadFlag);
		}
		CreateRoad = false;
	}
}
