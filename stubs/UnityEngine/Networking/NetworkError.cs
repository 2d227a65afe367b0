// Stand-in for the engine's UnityEngine.Networking.NetworkError: the result of a send.
namespace UnityEngine.Networking
{
	public enum NetworkError
	{
		Ok,
		WrongConnection,
		NoResources
	}
}
