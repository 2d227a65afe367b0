// A client joined to the server: who it is and its connection on each channel.
public class ClientInfo
{
	public string playerId;

	public string ownerId;

	public string playerName;

	public string ip;

	public INetworkServer network;

	public INetConnection[] netConnection;

	// Set when the anti-cheat service has authenticated the client.
	public bool acAuthDone;

	public void SendPackage(NetPackage _package)
	{
		netConnection[0].AddToSendQueue(_package);
	}

	public override string ToString()
	{
		return string.Format("id={0}, name={1}, ip={2}", playerId, playerName, ip);
	}
}
