/*
 * Two editor graph nodes. SeedInputNode turns its Seed string into an integer, the absolute value
 * of its hash, and publishes itself as a static Instance when initialized. SocketGridNode reads a
 * world size and a terrain noise module from its input ports. On demand it samples that terrain
 * into a heightmap on the shared GenerationRules instance, then averages the heightmap into a grid
 * of sockets, one per 8x8 cells. Connected nodes receive the SocketGridNode itself as its output
 * value and reach the grid through its lookup methods, which return null outside the grid or
 * before it is built.
 */
using UnityEngine;
using XNode;

[CreateNodeMenu("Utils/Seed Input Node")]
public class SeedInputNode : BaseRWGNode
{
	[Output(ShowBackingValue.Never, ConnectionType.Multiple)]
	public int Output;
	/// <summary>
	/// Set by Init, so it holds the seed node initialized most recently.
	/// </summary>
	public static SeedInputNode Instance { get; private set; }
	public string Seed = "";

	protected override void Init()
	{
		base.Init();
		Instance = this;
	}

	public override object GetValue(NodePort port)
	{
		if (Seed != null)
		{
			// Recomputed on each read, so the output follows Seed even when OnValueChange did not
			// run; a null Seed keeps the last value.
			Output = Mathf.Abs(Seed.GetHashCode());
		}
		return Output;
	}

	public override void OnValueChange()
	{
		base.OnValueChange();
		Output = Mathf.Abs(Seed.GetHashCode());
	}
}

[CreateNodeMenu("Utils/Sockets Node")]
public class SocketGridNode : BaseRWGNode
{
	[Input(ShowBackingValue.Unconnected, ConnectionType.Override)]
	public int WorldSize = 8192;
	[Input(ShowBackingValue.Always, ConnectionType.Multiple)]
	public BaseLibNoiseModuleNode TerrainInput;
	[Output(ShowBackingValue.Never, ConnectionType.Multiple)]
	public SocketGridNode Output;
	/// <summary>
	/// Null until UpdateSocketData runs with a usable terrain input; indexed [gridX, gridY], with
	/// WorldSize / 8 entries on each axis.
	/// </summary>
	public WorldGenerationEngine.Socket[,] SocketData { get; private set; }

	public bool HasData => SocketData != null;

	public WorldGenerationEngine.Socket GetSocketByWorldPosition(int x, int y)
	{
		// World coordinates map to 8x8-unit sockets; negative inputs round down, so they fail the
		// bounds check.
		return GetSocketByGridPos(Mathf.FloorToInt(x / 8f), Mathf.FloorToInt(y / 8f));
	}

	/// <summary>
	/// Returns null rather than throwing when the grid is unbuilt or an index is outside it, e.g. x
	/// = 1024 on an 8192 world, whose grid spans 0..1023.
	/// </summary>
	public WorldGenerationEngine.Socket GetSocketByGridPos(int x, int y)
	{
		if (SocketData == null)
		{
			return null;
		}
		if (x < 0 || x >= SocketData.GetLength(0))
		{
			return null;
		}
		if (y < 0 || y >= SocketData.GetLength(1))
		{
			return null;
		}
		return SocketData[x, y];
	}

	protected override void Init()
	{
		base.Init();
		// The output port's value is this node, so connected nodes get the whole grid object.
		Output = this;
	}

	public override void OnCreateConnection(NodePort from, NodePort to)
	{
		base.OnCreateConnection(from, to);
		UpdateValues();
	}

	public override void UpdateValues()
	{
		base.UpdateValues();
		// Only connected ports overwrite fields; unconnected ones keep their inspector values.
		foreach (NodePort input in Inputs)
		{
			if (input.Connection != null)
			{
				if (input.fieldName == "WorldSize")
				{
					// This is an unboxing cast, so the connected output must yield a boxed int.
					WorldSize = (int)input.Connection.node.GetValue(input.Connection);
				}
				else if (input.fieldName == "TerrainInput")
				{
					TerrainInput = input.Connection.node as BaseLibNoiseModuleNode;
				}
			}
		}
	}

	// Samples the terrain input into the rules' height data as the generator does (heights 4..255),
	// then builds the grid, each socket at the mean height of its 8x8 cells. The path search reads
	// the rules' heights, so outside a generation the grid gets rules of its own size.
	[ContextMenu("Update Socket Terrain Data")]
	public void UpdateSocketData()
	{
		if (TerrainInput == null || TerrainInput.GetGenerator() == null)
		{
			return;
		}
		LibNoise.IModule terrain = TerrainInput.GetGenerator();
		// Rules are replaced only when missing or sized differently; same-size rules are reused
		// and their height data overwritten.
		if (WorldGenerationEngine.GenerationRules.Instance == null || WorldGenerationEngine.GenerationRules.Instance.WorldSize != WorldSize)
		{
			WorldGenerationEngine.GenerationRules.Instance = new WorldGenerationEngine.GenerationRules("", WorldSize);
		}
		float[,] heights = new float[WorldSize, WorldSize];
		for (int x = 0; x < WorldSize; x++)
		{
			for (int z = 0; z < WorldSize; z++)
			{
				// e.g. noise 0.5 gives 127.5, while noise below 4/255 is raised to the floor of 4.
				heights[x, z] = Mathf.Max(4f, Mathf.Clamp01((float)terrain.GetValue(x, 0.0, z)) * 255f);
			}
		}
		WorldGenerationEngine.GenerationRules.Instance.HeightData = heights;
		// Integer division drops any remainder, so cells past the last full 8-cell block get no
		// socket.
		WorldGenerationEngine.Socket[,] sockets = new WorldGenerationEngine.Socket[WorldSize / 8, WorldSize / 8];
		for (int i = 0; i < sockets.GetLength(0); i++)
		{
			for (int j = 0; j < sockets.GetLength(1); j++)
			{
				sockets[i, j] = new WorldGenerationEngine.Socket(i, j, false);
				float height = 0f;
				for (int k = 0; k < 64; k++)
				{
					// k walks the 8x8 block row by row: k % 8 is the x offset and k / 8 the z
					// offset, e.g. k = 10 reads (i*8+2, j*8+1).
					height += heights[i * 8 + k % 8, j * 8 + k / 8];
				}
				sockets[i, j].Height = height / 64f;
			}
		}
		// Assigned once every socket is built, so HasData turns true only for a complete grid.
		SocketData = sockets;
	}
}
