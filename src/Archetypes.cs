using System.Collections.Generic;
using UMA;
using UnityEngine;

// All archetypes by name, the alternative hair sets, and the building of an avatar's recipe from an archetype.
public class Archetypes
{
	public static Archetypes Instance;

	public static Dictionary<string, UMAAltSlot> AltHairSlots = new Dictionary<string, UMAAltSlot>();

	private const int hairIndex = 8;

	private readonly List<Archetype> archetypes = new List<Archetype>();

	// A later archetype with the same name, from any bundle, replaces the earlier one.
	public void AddArchtype(Archetype _archetype)
	{
		int index = archetypes.FindIndex(a => a.Name == _archetype.Name);
		if (index >= 0)
		{
			archetypes[index] = _archetype;
		}
		else
		{
			archetypes.Add(_archetype);
		}
	}

	public Archetype GetArchetype(string _name)
	{
		return archetypes.Find(a => a.Name == _name);
	}

	public List<string> GetArchetypeNames()
	{
		return archetypes.ConvertAll(a => a.Name);
	}

	// Fills the recipe with the archetype's base (or preview) parts at their slot index, drops the parts others
	// mask, sets the DNA and marks the avatar dirty for its generator. Where the archetype can be customised, the
	// profile (or the player entity's) gives the DNA and, unless its skin is black, the colours; _useColors makes
	// the given colours win. A known _altHairName puts that alternative hair in place of the hair part.
	public static void BuildUMA(Archetype _archetype, UMAData _umaData, SlotLibrary _slotLibrary, OverlayLibrary _overlayLibrary, Entity _entity, string _altHairName, bool _usePreviewSlots, bool _useColors, Color _hairColor, Color _eyeColor, Color _skinColor, PlayerProfile _profile)
	{
		PlayerProfile profile = null;
		if (_archetype.CanCustomize)
		{
			profile = _profile ?? (_entity as EntityPlayer)?.playerProfile;
		}
		if (!_useColors)
		{
			bool profileColors = profile != null && profile.SkinColor != Color.black;
			_hairColor = profileColors ? profile.HairColor : _archetype.HairColor;
			_eyeColor = profileColors ? profile.EyeColor : _archetype.EyeColor;
			_skinColor = profileColors ? profile.SkinColor : _archetype.SkinColor;
		}
		_umaData.umaRecipe.AddDna(profile != null ? profile.Dna : _archetype.Dna);

		List<UMASlot> parts = _usePreviewSlots ? _archetype.PreviewSlots : _archetype.BaseSlots;
		SlotData[] slots = new SlotData[8 * EModelUMA.MAX_LAYERS];
		foreach (UMASlot part in parts)
		{
			UMASlot mesh = part;
			UMAAltSlot altHair = null;
			if (part.Index == hairIndex && !string.IsNullOrEmpty(_altHairName) && AltHairSlots.TryGetValue(_altHairName.ToLower(), out altHair))
			{
				mesh = altHair.SlotData;
			}
			SlotData slot = _slotLibrary.InstantiateSlot(mesh.Name);
			for (int i = 0; i < mesh.Textures.Count; i++)
			{
				string color = i < mesh.Colors.Count ? mesh.Colors[i] : "white";
				slot.AddOverlay(_overlayLibrary.InstantiateOverlay(mesh.Textures[i], partColor(color, _hairColor, _eyeColor, _skinColor)));
			}
			if (altHair != null && !string.IsNullOrEmpty(altHair.AltOverlay))
			{
				slot.AddOverlay(_overlayLibrary.InstantiateOverlay(altHair.AltOverlay, _hairColor));
			}
			slots[part.Index] = slot;
		}
		foreach (UMASlot part in parts)
		{
			foreach (UMASlot.Mask mask in part.Masks)
			{
				if (mask.Index != part.Index && mask.Index < slots.Length)
				{
					slots[mask.Index] = null;
				}
			}
		}
		_umaData.umaRecipe.slotDataList = slots;
		_umaData.Dirty(true, true, true);
	}

	// A part's colour is "hair", "eye" or "skin" for the character's colours, or "r,g,b"; anything else is white.
	private static Color partColor(string _name, Color _hairColor, Color _eyeColor, Color _skinColor)
	{
		switch (_name)
		{
			case "hair":
				return _hairColor;
			case "eye":
				return _eyeColor;
			case "skin":
				return _skinColor;
		}
		return _name.Contains(",") ? (Color)StringParsers.ParseColor32(_name) : Color.white;
	}
}
