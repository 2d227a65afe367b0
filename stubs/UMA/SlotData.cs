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

		// The slot's asset: its name and the overlays it is tagged with.
		public SlotDataAsset asset;

		public SlotData(SlotDataAsset _asset) : this(_asset.slotName)
		{
			asset = _asset;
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
