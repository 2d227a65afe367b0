using System.Collections.Generic;
using UMA;
using UnityEngine;

// A character look: sex, colours, mesh parts, face settings and body DNA. Player archetypes can be customised
// from the player's profile.
public class Archetype
{
	public enum ArchetypeBundle
	{
		None,
		Preorder,
		DLC1,
		DLC2,
		DLC3
	}

	public string Name;

	public bool IsMale;

	public bool CanCustomize;

	public ArchetypeBundle BundleType;

	public ArchetypeType Type;

	public Color AltHairColor;

	public Color HairColor;

	public Color EyeColor;

	public Color SkinColor;

	public string VoiceSet;

	public NPCInfo.StanceTypes CurrentStance;

	public List<UMASlot> BaseSlots = new List<UMASlot>();

	public List<UMASlot> PreviewSlots = new List<UMASlot>();

	public ExpressionData ExpressionData = new ExpressionData();

	public UMADnaHumanoid Dna = new UMADnaHumanoid();

	public Archetype(string _name, bool _isMale, bool _canCustomize)
	{
		Name = _name;
		IsMale = _isMale;
		CanCustomize = _canCustomize;
	}
}
