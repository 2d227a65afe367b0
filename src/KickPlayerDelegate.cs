/// <summary>
/// Handlers kick _cInfo using the given kick data.
/// </summary>
public delegate void KickPlayerDelegate(ClientInfo _cInfo, GameUtils.KickPlayerData _kickData);
