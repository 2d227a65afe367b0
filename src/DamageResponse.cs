// The outcome of a hit.
public struct DamageResponse
{
	public bool Fatal;

	public static DamageResponse New(bool _fatal)
	{
		DamageResponse response = new DamageResponse();
		response.Fatal = _fatal;
		return response;
	}
}
