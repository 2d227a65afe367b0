// Stand-in for the avatar library's SlotData: one mesh part of an avatar and the overlays drawn on it.
using System.Collections.Generic;

namespace UMA
{
	public class SlotData
	{
		public string slotName;

		private readonly List<OverlayData> overlays = new List<OverlayData>();

		public SlotData(string _slotName)
		{
			slotName = _slotName;
		}

		public void AddOverlay(OverlayData _overlay)
		{
			overlays.Add(_overlay);
		}

		public List<OverlayData> GetOverlayList()
		{
			return overlays;
		}
	}
}
