// Where a hit came from, and the body part it struck.
public class DamageSource
{
	public string HitTransformName;

	public string getHitTransformName()
	{
		return HitTransformName;
	}
}
