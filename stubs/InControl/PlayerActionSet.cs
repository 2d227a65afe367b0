// Stand-in for the input library's (InControl) PlayerActionSet: a named set of actions.
using System.Collections.Generic;

namespace InControl
{
	public abstract class PlayerActionSet
	{
		public readonly List<PlayerAction> Actions = new List<PlayerAction>();

		protected PlayerAction CreatePlayerAction(string _name)
		{
			PlayerAction action = new PlayerAction(_name);
			Actions.Add(action);
			return action;
		}
	}
}
