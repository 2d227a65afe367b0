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

		// One colour channel is kept: channel 0 tints the overlay.
		public void SetColor(int _channel, Color _color)
		{
			if (_channel == 0)
			{
				color = _color;
			}
		}
	}
}
