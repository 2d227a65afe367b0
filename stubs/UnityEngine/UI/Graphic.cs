// Stand-in for the engine's UnityEngine.UI namespace (uGUI); nothing is drawn here.
namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
	}
}
