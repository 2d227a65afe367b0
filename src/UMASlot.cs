using System;
using System.Collections.Generic;
using System.Linq;
using UMA;
using UnityEngine;

public class UMASlot
{
	public EquipmentSlots UISlot;
	public XMLData.Item.EnumEquipmentSlot EquipmentSlot;
	public EquipmentLayers EquipmentLayer;
	public string Name; 
	public bool ShowAltHair;
	public List<string> Textures;
	public List<string> Colors;
	public List<Mask> Masks;

  /// <summary>
  /// This will return the mesh name plus the first color if it exists.
  /// </summary>
  /// <value>The hash name.</value>
	public string HashName 
	{
	  get 
	  {
	    // Only the first colour joins the name, so two slots with the same mesh and first colour
	    // give the same hash even if later colours differ.
	    return Name + ((Colors != null && Colors.Count > 0) ? Colors[0].ToString() : "");
	  }
	}
  
  /// <summary>
  /// Returns a unique number that is specific to this mesh based upon equipment slot and layer
  /// </summary>
  /// <value>The index.</value>
	public int Index
	{
	  get
	  {
	    // Layer is weighted by 8, so this stays unique only while slot values stay below 8; e.g.
	    // slot 2 on layer 3 gives 2 + 3*8 = 26.
	    return (int) EquipmentSlot + (int) EquipmentLayer*8;
	  }
	}
	
  /// <summary>
  /// The default constructor.
  /// </summary>
  public UMASlot ()
	{
		UISlot = EquipmentSlots.None;
		Textures = new List<string>();
		Colors = new List<string>();
		Masks = new List<Mask>();
		ShowAltHair = false;
	}
  
  /// <summary>
  /// Creates a UMASlot with a certain equipment slot, layer, and mesh name
  /// </summary>
  /// <param name="_slot">equipment slot.</param>
  /// <param name="_layer">equipment layer.</param>
  /// <param name="_mesh">mesh name.</param>
	public UMASlot (XMLData.Item.EnumEquipmentSlot _slot, EquipmentLayers _layer, string _mesh)
	{
	  Name = _mesh;
	  EquipmentSlot = _slot;
	  EquipmentLayer = _layer;
    UISlot = EquipmentSlots.None;
	  Textures = new List<string>();
	  Colors = new List<string>();
	  Masks = new List<Mask>();
		ShowAltHair = false;
	}
  
  /// <summary>
  /// Adds a texture and color to the slot
  /// </summary>
  /// <param name="_name">Texture name</param>
  /// <param name="_color">Color name</param>
	public void AddTexture(string _name, string _color)
	{
	  // A repeated texture is dropped together with its colour, which keeps Textures and Colors
	  // index-aligned for the save loops that pair them by position.
	  if(Textures.Contains(_name))
	    return;
			
		Textures.Add(_name);
		Colors.Add(_color);
	}

  /// <summary>
  /// Adds a texture to the slot. (no color)
  /// </summary>
  /// <param name="_name">Texture name</param>
  public void AddTexture(string _name)
  {
    // This overload adds no colour, so afterwards Textures can be longer than Colors; the save
    // loops stop at the shorter list, so such a texture is not written out.
    if(Textures.Contains(_name))
      return;
    Textures.Add(_name);
  }

  public void AddColor(string _color)
  {
    // Colours are de-duplicated on their own, independent of textures, so this can also break the
    // index pairing with Textures.
    if (Colors.Contains(_color))
      return;
    Colors.Add(_color);
  }

  /// <summary>
  /// Adds a slot mask to this slot
  /// </summary>
  /// <param name="_slot">Slot type to be masked</param>
  /// <param name="_layer">Layer type to be masked.</param>
	public void AddMask(string _slot, string _layer)
	{
	  // Masks are not de-duplicated; adding the same slot and layer twice stores two entries.
	  Mask m = new Mask(_slot, _layer);
	  Masks.Add(m);
	}

  /// <summary>
  /// Gets the equip slot from a given slot name.
  /// </summary>
  /// <returns>The equip slot from the given slotName string</returns>
  /// <param name="slotName">Slot name.</param>
  public static EquipmentSlots GetEquipSlotFromSlotName(string slotName)
  {
    // Matching ignores case; any unknown name maps to None rather than throwing. A null name
    // throws.
    switch(slotName.ToLower())
    {
      case "headgear":
        return EquipmentSlots.Headgear;
      case "eyewear":
        return EquipmentSlots.Eyewear;
      case "face":
        return EquipmentSlots.Face;
      case "shirt":
        return EquipmentSlots.Shirt;
      case "jacket":
        return EquipmentSlots.Jacket;
      case "chestarmor":
        return EquipmentSlots.ChestArmor;
      case "gloves":
        return EquipmentSlots.Hands;
      case "pants":
        return EquipmentSlots.Legs;
      case "footwear":
        return EquipmentSlots.Feet;
      case "legarmor":
        return EquipmentSlots.LegArmor;
      default:
        return EquipmentSlots.None;
    }
  }

  /// <summary>
  /// Several UI names collapse onto one equipment slot (shirt, jacket and chestarmor all become
  /// Chest), so this mapping cannot be reversed.
  /// </summary>
  public static XMLData.Item.EnumEquipmentSlot GetEnumEquipSlotFromSlotName(string slotName)
  {
    switch(slotName.ToLower())
    {
      case "headgear":
        return XMLData.Item.EnumEquipmentSlot.Head;
      case "eyewear":
        return XMLData.Item.EnumEquipmentSlot.Eyes;
      case "face":
        return XMLData.Item.EnumEquipmentSlot.Face;
      case "shirt":
      case "jacket":
      case "chestarmor":
        return XMLData.Item.EnumEquipmentSlot.Chest;
      case "gloves":
        return XMLData.Item.EnumEquipmentSlot.Hands;
      case "pants":
      case "legarmor":
        return XMLData.Item.EnumEquipmentSlot.Legs;
      case "footwear":
        return XMLData.Item.EnumEquipmentSlot.Feet;
      default:
        // Count is returned as the "no match" value, so callers must treat it as invalid rather
        // than as a real slot.
        return XMLData.Item.EnumEquipmentSlot.Count;
    }
  }
  
  /// <summary>
  /// Contains equipment slot and equipment layer
  /// </summary>
	public struct Mask 
	{
	  public XMLData.Item.EnumEquipmentSlot EquipmentSlot;
	  public EquipmentLayers EquipmentLayer;
	  
	  public Mask(string slot, string layer)
	  {
	    EquipmentSlot = EnumUtils.Parse<XMLData.Item.EnumEquipmentSlot>(slot, true);
	    // A numeric layer is cast straight to the enum without a range check, so a number with no
	    // named layer is kept as is; a name is parsed ignoring case.
	    int layerNumber = -1;
	    if (int.TryParse(layer, out layerNumber))
	    {
	      EquipmentLayer = (EquipmentLayers) layerNumber;
	    } 
      else
	    {
	      EquipmentLayer = EnumUtils.Parse<EquipmentLayers>(layer, true);
	    }
	  }
	  
    /// <summary>
    /// Returns a unique number that is specific to this mask based upon equipment slot and layer
    /// </summary>
    /// <value>The index.</value>
	  public int Index
	  {
	    get
	    {
	      // Same slot + layer*8 scheme as UMASlot.Index, so a mask and a slot with equal slot and
	      // layer give the same number.
	      return (int) EquipmentSlot + (int) EquipmentLayer*8;
	    }
	  }
	}
}

public class UMAAltSlot
{
  public string Name;
  public Archetype.ArchetypeBundle Bundle;
  public UMASlot SlotData;
  public string AltOverlay;
}
