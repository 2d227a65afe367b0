// Stand-in for the engine's UnityEngine.Behaviour: a component that can be switched on and off.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		private bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value)
				{
					return;
				}
				isEnabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && owner != null && owner.activeInHierarchy && mb.awoken)
				{
					EngineLoop.Send(mb, value ? "OnEnable" : "OnDisable");
				}
			}
		}

		public bool isActiveAndEnabled
		{
			get { return isEnabled && owner != null && owner.activeInHierarchy; }
		}
	}
}
