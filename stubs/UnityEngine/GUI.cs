// Stand-in for the engine's immediate-mode UnityEngine.GUI: keeps the labels drawn in this frame's OnGUI, draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		public static readonly List<KeyValuePair<Rect, string>> labels = new List<KeyValuePair<Rect, string>>();

		public static void Label(Rect _position, string _text)
		{
			labels.Add(new KeyValuePair<Rect, string>(_position, _text));
		}
	}
}
