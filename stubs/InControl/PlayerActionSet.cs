// Stand-in for the input library's (InControl) PlayerActionSet: creates the actions of a set.
namespace InControl
{
	public abstract class PlayerActionSet
	{
		protected PlayerAction CreatePlayerAction(string _name)
		{
			return new PlayerAction(_name);
		}
	}
}
