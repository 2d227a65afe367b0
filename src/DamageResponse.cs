// The outcome of a hit.
public struct DamageResponse
{
	public static DamageResponse New(bool _fatal)
	{
		DamageResponse response = new DamageResponse();
		return response;
	}
}
