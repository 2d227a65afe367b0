// Stand-in for the engine's UnityEngine.Animator: holds its controller and bool parameters, animates nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;

		private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

		public void SetBool(string _name, bool _value)
		{
			bools[_name] = _value;
		}

		public void Rebind()
		{
		}

		public bool applyRootMotion;
	}
}
