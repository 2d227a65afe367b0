/// <summary>
/// One placed prefab: its id, where and how it is turned.
/// </summary>
public class PrefabInstance
{
	public int id;

	public PathAbstractions.AbstractedLocation location;

	public Vector3i boundingBoxPosition;

	public Vector3i boundingBoxSize;

	public byte rotation;

	public PrefabInstance(int _id, PathAbstractions.AbstractedLocation _location, Vector3i _position, byte _rotation, Prefab _prefab, int _standaloneBlockSize)
	{
		id = _id;
		location = _location;
		boundingBoxPosition = _position;
		rotation = _rotation;
		// A quarter turn swaps the footprint's sides.
		boundingBoxSize = (_rotation % 2 == 0) ? _prefab.size : new Vector3i(_prefab.size.z, _prefab.size.y, _prefab.size.x);
	}
}
