// Stand-in for the avatar library's SlotLibrary (a scene component): no art ships, so every slot name gives a blank slot.
using UnityEngine;

namespace UMA
{
	public class SlotLibrary : MonoBehaviour
	{
		public static SlotLibrary Instance;

		private void Awake()
		{
			Instance = this;
		}

		public SlotData InstantiateSlot(string _name)
		{
			return new SlotData(_name);
		}
	}
}
