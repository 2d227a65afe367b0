// Stand-in for the avatar library's OverlayLibrary (a scene component): no art ships, so every overlay name gives a blank overlay.
using UnityEngine;

namespace UMA
{
	public class OverlayLibrary : MonoBehaviour
	{
		public static OverlayLibrary Instance;

		private void Awake()
		{
			Instance = this;
		}

		public OverlayData InstantiateOverlay(string _name, Color _color)
		{
			return new OverlayData(_name, _color);
		}
	}
}
