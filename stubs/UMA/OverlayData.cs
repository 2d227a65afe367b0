// Stand-in for the avatar library's OverlayData: a named texture layer and its tint.
using UnityEngine;

namespace UMA
{
	public class OverlayData
	{
		public string overlayName;

		public Color color;

		public OverlayData(string _overlayName, Color _color)
		{
			overlayName = _overlayName;
			color = _color;
		}
	}
}
