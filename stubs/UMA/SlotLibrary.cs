// Stand-in for the avatar library's SlotLibrary (a scene component): no art ships, so every slot name gives a blank slot; ContainsSlot knows the slot assets the scene gives it.
using System.Collections.Generic;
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
			SlotDataAsset asset = slotElementList.Find(a => a.slotName == _name);
			return new SlotData(asset ?? new SlotDataAsset(_name));
		}

		// The slot assets the scene gives the library.
		public List<SlotDataAsset> slotElementList = new List<SlotDataAsset>();

		public bool ContainsSlot(string _name)
		{
			return slotElementList.Exists(a => a.slotName == _name);
		}
	}
}
