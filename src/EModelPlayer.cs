// The model component of a player.
public abstract class EModelPlayer : EModelStandard
{
}
