// Stand-in for the avatar library's OverlayLibrary (a scene component): no art ships, so every overlay name gives a blank overlay; ContainsOverlay knows the overlay names the scene gives it.
using System.Collections.Generic;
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

		// The overlay names the scene gives the library.
		public List<string> overlayElementList = new List<string>();

		public bool ContainsOverlay(string _name)
		{
			return overlayElementList.Contains(_name);
		}

		public OverlayData InstantiateOverlay(string _name)
		{
			return new OverlayData(_name, Color.white);
		}
	}
}
