// Stand-in for the avatar library's UMAData: an avatar's recipe, its built parts and the events raised when it is built.
using System;
using UnityEngine;

namespace UMA
{
	public class UMAData : MonoBehaviour
	{
		public UMARecipe umaRecipe;

		public UMAGeneratorBase umaGenerator;

		public GameObject umaRoot;

		public Animator animator;

		public SkinnedMeshRenderer myRenderer;

		public bool dirty;

		public bool isShapeDirty;

		public bool isTextureDirty;

		public bool isMeshDirty;

		public event Action<UMAData> OnCharacterCreated;

		public event Action<UMAData> OnCharacterUpdated;

		public void Dirty()
		{
			if (dirty)
			{
				return;
			}
			dirty = true;
			if (umaGenerator != null)
			{
				umaGenerator.addDirtyUMA(this);
			}
		}

		public void Dirty(bool _shape, bool _texture, bool _mesh)
		{
			isShapeDirty |= _shape;
			isTextureDirty |= _texture;
			isMeshDirty |= _mesh;
			Dirty();
		}

		public T GetDna<T>() where T : UMADnaHumanoid
		{
			return umaRecipe.GetDna<T>();
		}

		public SlotData GetSlot(int _index)
		{
			return _index < umaRecipe.slotDataList.Length ? umaRecipe.slotDataList[_index] : null;
		}

		// Called by the generator once it has built the avatar: the first build also counts as its creation.
		internal void FireUpdatedEvent(bool _created)
		{
			dirty = isShapeDirty = isTextureDirty = isMeshDirty = false;
			if (_created && OnCharacterCreated != null)
			{
				OnCharacterCreated(this);
			}
			if (OnCharacterUpdated != null)
			{
				OnCharacterUpdated(this);
			}
		}

		public class UMARecipe
		{
			public RaceData raceData;

			public SlotData[] slotDataList = new SlotData[0];

			public UMADnaHumanoid umaDna;

			public void SetRace(RaceData _raceData)
			{
				raceData = _raceData;
			}

			public void AddDna(UMADnaHumanoid _dna)
			{
				umaDna = _dna;
			}

			public void SetSlot(int _index, SlotData _slot)
			{
				slotDataList[_index] = _slot;
			}

			public void ClearDna()
			{
				umaDna = null;
			}

			public T GetDna<T>() where T : UMADnaHumanoid
			{
				return umaDna as T;
			}
		}
	}
}
