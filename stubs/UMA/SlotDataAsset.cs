// Stand-in for the avatar library's SlotDataAsset: a slot's name and tags (the game tags hair and beard slots with their overlays).
namespace UMA
{
	public class SlotDataAsset
	{
		public string slotName;

		public string[] tags = new string[0];

		public SlotDataAsset(string _slotName, params string[] _tags)
		{
			slotName = _slotName;
			tags = _tags;
		}
	}
}
