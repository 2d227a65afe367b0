/*
 * Reads archetype and alternate hair definitions from XML into the shared archetype registry, and
 * writes them back out in the same layout. Load goes through the root's child elements and sends
 * each archetype element to parseArchetype and each alt_hair element to parseAltHairs, tagging
 * each result with the bundle it was given. Archetypes are added to Archetypes.Instance, which is
 * created on first use. Alt hair entries go into Archetypes.AltHairSlots, keyed by their
 * lower-cased name. Save works out a bundle from the file name and writes only the entries of that
 * bundle: alt hair entries first, then archetypes with their mesh parts, expression and dna
 * sections. parseSlots and parseAltSlot read the same part, texture and mask layout that Save
 * writes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using UMA;
using UMA.PoseTools;
using UnityEngine;

public class ArchetypesFromXml
{
  /// <summary>
  /// Load can be called once per file, each time with a different bundle, and every call adds to
  /// the same registry. Entries that already exist are not cleared first.
  /// </summary>
  public static void Load(XmlFile _xmlFile, Archetype.ArchetypeBundle _bundle)
  {
    XmlElement root = _xmlFile.XmlDoc.DocumentElement;
    // A missing or childless root is an error only for the None bundle. For any other bundle, Load
    // returns without adding anything.
    if (root == null || root.ChildNodes.Count == 0)
    {
      if (_bundle == Archetype.ArchetypeBundle.None)
      {
        throw new Exception("No element <archetypes> found!");
      }

      return;
    }

    // Comments, whitespace and other non-element nodes are skipped, and so are elements with names
    // other than archetype and alt_hair.
    foreach (XmlNode sub in root.ChildNodes)
    {
      if (sub.NodeType == XmlNodeType.Element)
      {
        XmlElement element = (XmlElement) sub;
        if (element.Name == "archetype")
        {
          parseArchetype(element, _bundle);
        }
        else if (element.Name == "alt_hair")
        {
          parseAltHairs(element, _bundle);
        }
      }
    }
  }

  public static void Save(string _filename, List<Archetype> _archetypes)
  {
    StreamWriter sw = new StreamWriter(Utils.GetGameDir("Data/Config") + "/" + _filename + ".xml");
    // The bundle comes from the file name alone. For example, "archetypes3" selects DLC1. Any name
    // outside the four listed keeps None, so only entries tagged None are written.
    Archetype.ArchetypeBundle currentBundle = Archetype.ArchetypeBundle.None;
    if (_filename.Equals("archetypes2"))
      currentBundle = Archetype.ArchetypeBundle.Preorder;
    if (_filename.Equals("archetypes3"))
      currentBundle = Archetype.ArchetypeBundle.DLC1;
    if (_filename.Equals("archetypes4"))
      currentBundle = Archetype.ArchetypeBundle.DLC2;
    if(_filename.Equals("archetypes5"))
      currentBundle = Archetype.ArchetypeBundle.DLC3;

    string indent = "\t";
    sw.WriteLine("<archetypes>");

    // Alt hair entries are written before any archetype, in the dictionary's enumeration order,
    // and only those whose Bundle matches currentBundle.
    foreach (var entry in Archetypes.AltHairSlots)
    {
      UMAAltSlot entryVal = entry.Value;
      if (currentBundle != entryVal.Bundle)
        continue;
      string altOverlayString = "";
      // The alt_overlay attribute is left out when the overlay is null or empty. parseAltHairs
      // then leaves AltOverlay unset on reload.
      if (entryVal.AltOverlay != null && entryVal.AltOverlay != "")
        altOverlayString = string.Format(" alt_overlay=\"{0}\"", entryVal.AltOverlay);
      sw.WriteLine(string.Format("{0}<alt_hair name=\"{1}\"{2}>", indent, entryVal.Name, altOverlayString));
      // The alt hair part is indented three tabs, and its mask and texture lines four tabs.
      string meshIndent = indent + indent + indent;
      UMASlot mesh = entryVal.SlotData;
      sw.WriteLine(string.Format("{0}<part mesh=\"{1}\">", meshIndent, mesh.Name));
      for (int i = 0; i < mesh.Masks.Count; i++)
      {
        sw.WriteLine(string.Format("{0}{0}{0}{0}<mask slot=\"{1}\" layer=\"{2}\"/>", indent,
          EnumUtils.ToStringCached(mesh.Masks[i].EquipmentSlot).ToLower(),
          EnumUtils.ToStringCached(mesh.Masks[i].EquipmentLayer).ToLower()));
      }
      // Textures and colors are paired by index, and the loop stops at the shorter list. With 3
      // textures and 2 colors, only the first 2 textures are written.
      for (int i = 0; i < mesh.Textures.Count && i < mesh.Colors.Count; i++)
      {
        sw.WriteLine(string.Format("{0}{0}{0}{0}<texture name=\"{1}\" color=\"{2}\"/>", indent, mesh.Textures[i],
          mesh.Colors[i]));
      }
      sw.WriteLine(string.Format("{0}</part>", meshIndent));
      sw.WriteLine(string.Format("{0}</alt_hair>", indent));
    }

    for (int j = 0; j < _archetypes.Count; j++)
    {
      Archetype arch = _archetypes[j];
      if (currentBundle != arch.BundleType)
        continue;
      // alt_hair_color is written only when it differs from Color.cyan. Cyan is the default
      // parseArchetype uses when the attribute is absent, so the value reads back unchanged.
      // Colors are written as 0–255 Color32 bytes: Color.white becomes "255,255,255".
      sw.WriteLine(string.Format("{0}<archetype name=\"{1}\" male=\"{2}\"{3} hair_color=\"{4}\" eye_color=\"{5}\" skin_color=\"{6}\" type=\"{7}\" stance=\"{8}\" voice_set=\"{9}\">",
        indent, arch.Name, arch.IsMale.ToString().ToLower(), ((arch.AltHairColor != Color.cyan) ? string.Format(" alt_hair_color=\"{0},{1},{2}\"", ((Color32)arch.AltHairColor).r, ((Color32)arch.AltHairColor).g, ((Color32)arch.AltHairColor).b) : ""), 
        string.Format("{0},{1},{2}", ((Color32)arch.HairColor).r, ((Color32)arch.HairColor).g, ((Color32)arch.HairColor).b), 
        string.Format("{0},{1},{2}", ((Color32)arch.EyeColor).r, ((Color32)arch.EyeColor).g, ((Color32)arch.EyeColor).b), 
        string.Format("{0},{1},{2}", ((Color32)arch.SkinColor).r, ((Color32)arch.SkinColor).g, ((Color32)arch.SkinColor).b),
        EnumUtils.ToStringCached(arch.Type), EnumUtils.ToStringCached(arch.CurrentStance), arch.VoiceSet));
      sw.WriteLine(string.Format("{0}{0}<base_mesh_parts>", indent));
      for (int i = 0; i < arch.BaseSlots.Count; i++)
      {
        UMASlot mesh = arch.BaseSlots[i];
        sw.WriteLine(string.Format("{0}{0}{0}<part slot=\"{1}\" layer=\"{2}\" mesh=\"{3}\">", indent, EnumUtils.ToStringCached(mesh.EquipmentSlot).ToLower(), EnumUtils.ToStringCached(mesh.EquipmentLayer).ToLower(), mesh.Name));
        for (int k = 0; k < mesh.Masks.Count; k++)
        {
          sw.WriteLine(string.Format("{0}{0}{0}{0}<mask slot=\"{1}\" layer=\"{2}\"/>", indent, EnumUtils.ToStringCached(mesh.Masks[k].EquipmentSlot).ToLower(), EnumUtils.ToStringCached(mesh.Masks[k].EquipmentLayer).ToLower()));
        }
        for (int k = 0; k < mesh.Textures.Count && k < mesh.Colors.Count; k++)
        {
          sw.WriteLine(string.Format("{0}{0}{0}{0}<texture name=\"{1}\" color=\"{2}\"/>", indent, mesh.Textures[k], mesh.Colors[k]));
        }
        sw.WriteLine(string.Format("{0}{0}{0}</part>", indent));
      }
      sw.WriteLine(string.Format("{0}{0}</base_mesh_parts>", indent));
      sw.WriteLine(string.Format("{0}{0}<preview_mesh_parts>", indent));
      for (int l = 0; l < arch.PreviewSlots.Count; l++)
      {
        UMASlot mesh = arch.PreviewSlots[l];
        sw.WriteLine(string.Format("{0}{0}{0}<part slot=\"{1}\" layer=\"{2}\" mesh=\"{3}\">", indent, EnumUtils.ToStringCached(mesh.EquipmentSlot).ToLower(), EnumUtils.ToStringCached(mesh.EquipmentLayer).ToLower(), mesh.Name));
        for (int m = 0; m < mesh.Masks.Count; m++)
        {
          sw.WriteLine(string.Format("{0}{0}{0}{0}<mask slot=\"{1}\" layer=\"{2}\"/>", indent, EnumUtils.ToStringCached(mesh.Masks[m].EquipmentSlot).ToLower(), EnumUtils.ToStringCached(mesh.Masks[m].EquipmentLayer).ToLower()));
        }
        for (int m = 0; m < mesh.Textures.Count && m < mesh.Colors.Count; m++)
        {
          sw.WriteLine(string.Format("{0}{0}{0}{0}<texture name=\"{1}\" color=\"{2}\"/>", indent, mesh.Textures[m], mesh.Colors[m]));
        }
        sw.WriteLine(string.Format("{0}{0}{0}</part>", indent));
      }
      sw.WriteLine(string.Format("{0}{0}</preview_mesh_parts>", indent));
      // BlinkDuration and the gene values are formatted through ToCultureInvariantString. The
      // blink delays use plain int ToString.
      sw.WriteLine(string.Format("{0}{0}<expression blink=\"{1}\" blink_duration=\"{2}\" blink_min_delay=\"{3}\" blink_max_delay=\"{4}\" saccades=\"{5}\">", indent, arch.ExpressionData.BlinkingEnabled.ToString().ToLower(), Extensions.ToCultureInvariantString(arch.ExpressionData.BlinkDuration), arch.ExpressionData.BlinkMinDelay.ToString(), arch.ExpressionData.BlinkMaxDelay.ToString(), arch.ExpressionData.SaccadesEnabled.ToString().ToLower()));
      foreach(var gene in arch.ExpressionData.ExpressionValues)
      {
        sw.WriteLine(string.Format("{0}{0}{0}<gene name=\"{1}\" value=\"{2}\"/>", indent, gene.Key, Extensions.ToCultureInvariantString(gene.Value)));
      }
      sw.WriteLine(string.Format("{0}{0}</expression>", indent));
      sw.WriteLine(string.Format("{0}{0}<dna>", indent));
      // The loop is bounded by the shorter of Names and Values, and genes whose GetUsed flag is
      // false are not written.
      for (int n = 0; n < arch.Dna.Names.Length && n < arch.Dna.Values.Length; n++)
      {
        if (arch.Dna.GetUsed(n) == false)
          continue;
        sw.WriteLine(string.Format("{0}{0}{0}<gene name=\"{1}\" value=\"{2}\"/>", indent, arch.Dna.Names[n], Extensions.ToCultureInvariantString(arch.Dna.Values[n])));
      }
      sw.WriteLine(string.Format("{0}{0}</dna>", indent));
      sw.WriteLine(string.Format("{0}</archetype>", indent));
    }
    sw.WriteLine("</archetypes>");
    // Flush is called before Close so that buffered lines reach the file before the stream is
    // released.
    sw.Flush();
    sw.Close();
  }
  
  /// <summary>
  /// An alt_hair element without a name is logged and dropped. The name is lower-cased before it is
  /// used as the key, so "Long" and "long" share one entry. A later definition replaces an earlier
  /// one, even when it comes from another bundle.
  /// </summary>
  private static void parseAltHairs(XmlElement element, Archetype.ArchetypeBundle bundleType)
  {
    if (element.HasAttribute("name"))
    {
      UMAAltSlot altSlot = new UMAAltSlot();
      altSlot.Bundle = bundleType;
      altSlot.Name = element.GetAttribute("name").ToLower();
      // Each element child goes through parseAltSlot. Elements other than part return null and are
      // ignored. If several parts are present, the last one becomes SlotData.
      foreach (XmlNode node in element.ChildNodes)
      {
        if (node.NodeType == XmlNodeType.Element)
        {
          // alt_overlay is read from alt_hair itself, where Save writes it.
          if (element.HasAttribute("alt_overlay"))
          {
            altSlot.AltOverlay = element.GetAttribute("alt_overlay");
          }
          // If alt_hair has no element children, AltOverlay and SlotData stay unset, but the entry
          // is still stored at the end of this method.
          UMASlot slot = parseAltSlot(node);
          if (slot != null)
            altSlot.SlotData = slot;
        }
      }
      Archetypes.AltHairSlots[altSlot.Name] = altSlot;
    }
    else
      Log.Out("Alt slot has no name, skipping.");
  }
  
  /// <summary>
  /// Builds one Archetype from the element's attributes and child sections, then registers it. Any
  /// attribute that is missing keeps the default set below.
  /// </summary>
  private static void parseArchetype(XmlElement element, Archetype.ArchetypeBundle bundleType)
  {
    bool isPlayerArchetype = false;
    string name = "";
    bool male = false;
    // Cyan serves as the "no alternate hair color" value, matching the check in Save.
    Color32 altHairColor = Color.cyan;
    Color32 hairColor = Color.white;
    Color32 eyeColor = Color.white;
    Color32 skinColor = Color.white;
    ArchetypeType archType = ArchetypeType.None;
    string voiceSet = "trader";
    NPCInfo.StanceTypes stance = NPCInfo.StanceTypes.Like;

    if (element.Name == "archetype")
    {
      if (element.HasAttribute("name"))
      {
        name = element.GetAttribute("name");
        // The names BaseMale and BaseFemale mark a player archetype and set gender from the name.
        // Any male attribute is ignored for them.
        if (name == "BaseMale" || name == "BaseFemale")
        {
          isPlayerArchetype = true;
          male = (name == "BaseMale");
        }
        else if (element.HasAttribute("male"))
        {
          male = StringParsers.ParseBool(element.GetAttribute("male"));
        }
        if(element.HasAttribute("alt_hair_color"))
        {
          altHairColor = StringParsers.ParseColor32(element.GetAttribute("alt_hair_color"));
        }
        if (element.HasAttribute("hair_color"))
        {
          hairColor = StringParsers.ParseColor32(element.GetAttribute("hair_color"));
        }
        if (element.HasAttribute("eye_color"))
        {
          eyeColor = StringParsers.ParseColor32(element.GetAttribute("eye_color"));
        }
        if (element.HasAttribute("skin_color"))
        {
          skinColor = StringParsers.ParseColor32(element.GetAttribute("skin_color"));
        }
        // When the name is present but type is not, the type becomes Player. When name itself is
        // missing, this whole block is skipped and the type stays None.
        if (element.HasAttribute("type"))
        {
          archType = EnumUtils.Parse<ArchetypeType>(element.GetAttribute("type"), true);
        }
        else
          archType = ArchetypeType.Player;
        if (element.HasAttribute("voice_set"))
        {
          voiceSet = element.GetAttribute("voice_set");
        }
        if (element.HasAttribute("stance"))
        {
          stance = EnumUtils.Parse<NPCInfo.StanceTypes>(element.GetAttribute("stance"), true);
        }
      }
    }

    // The archetype is built even without a name attribute. It then has an empty name, is not
    // male, is not a player archetype, has type None, and uses the remaining defaults.
    Archetype arch = new Archetype(name, male, isPlayerArchetype);
    arch.BundleType = bundleType;
    arch.AltHairColor = altHairColor;
    arch.HairColor = hairColor;
    arch.EyeColor = eyeColor;
    arch.SkinColor = skinColor;
    arch.Type = archType;
    arch.VoiceSet = voiceSet;
    arch.CurrentStance = stance;

    // The sections can appear in any order. A repeated mesh parts section appends more slots. A
    // repeated dna or expression section first resets its values, so only the last section of each
    // kind counts.
    foreach (XmlNode childNode in element.ChildNodes)
    {
      if (childNode.NodeType == XmlNodeType.Element)
      {
        XmlElement childElement = (XmlElement) childNode;
        if (childElement.Name == "base_mesh_parts")
          parseBaseSlots(childElement, arch);
        else if (childElement.Name == "preview_mesh_parts")
          parsePreviewSlots(childElement, arch);
        else if (childElement.Name == "expression")
          parseExpression(childElement, arch);
        else if (childElement.Name == "dna")
          parseDna(childElement, arch);
      }
    }

    // The registry is created here on first use, so Load works before anything else has created
    // Archetypes.Instance.
    if (Archetypes.Instance == null)
      Archetypes.Instance = new Archetypes();
    Archetypes.Instance.AddArchtype(arch);
  }

  /// <summary>
  /// Shared by the base and preview sections, with isBaseSlot choosing the target list. A part
  /// element is skipped unless it has all three of slot, layer and mesh. The slot is parsed before
  /// layer and mesh are checked.
  /// </summary>
  private static void parseSlots(XmlElement element, Archetype archetype, bool isBaseSlot)
  {
    foreach (XmlNode childNode in element.ChildNodes)
    {
      if (childNode.NodeType == XmlNodeType.Element)
      {
        XmlElement childElement = (XmlElement)childNode;
        if (childElement.Name != "part" || childElement.HasAttribute("slot") == false)
          continue;

        XMLData.Item.EnumEquipmentSlot equipSlot = EnumUtils.Parse<XMLData.Item.EnumEquipmentSlot>(childElement.GetAttribute("slot"), true);
        if(childElement.HasAttribute("layer") == false)
          continue; 
        EquipmentLayers layer = EnumUtils.Parse<EquipmentLayers>(childElement.GetAttribute("layer"), true);
        if(childElement.HasAttribute("mesh") == false)
          continue;
      
        string mesh = childElement.GetAttribute("mesh");
        UMASlot slot = new UMASlot(equipSlot, layer, mesh);

        string tex;
				// Textures that have no color attribute are recorded as "white".
				string color = "white";

        // A texture can be given as an attribute on the part itself or as child texture elements,
        // and both are collected. AddTexture ignores a texture name it already holds, so a
        // repeated name keeps its first color.
        if (childElement.HasAttribute("texture"))
        {
          tex = childElement.GetAttribute("texture");
          if (childElement.HasAttribute("color"))
          {
            color = childElement.GetAttribute("color");
          }
          slot.AddTexture(tex, color);
        }

        if (childElement.HasChildNodes)
        {
          foreach (XmlNode partChildNode in childElement.ChildNodes)
          {
            if (partChildNode.NodeType == XmlNodeType.Element)
            {
              XmlElement partChild = (XmlElement) partChildNode;
              if (partChild.Name == "texture")
              {
                // tex and color are reset for each texture child, so that a child without a color
                // does not inherit the previous child's color.
                tex = "";
								color = "white";
                if (partChild.HasAttribute("name"))
                {
                  tex = partChild.GetAttribute("name");
                  if (partChild.HasAttribute("color"))
                  {
                    color = partChild.GetAttribute("color");
                  }
                  slot.AddTexture(tex, color);
                }
              }
              else if (partChild.Name == "mask")
              {
                string maskSlot = "";
                string maskLayer = "";
                if (partChild.HasAttribute("slot"))
                {
                  maskSlot = partChild.GetAttribute("slot");
                }
                if (partChild.HasAttribute("layer"))
                {
                  maskLayer = partChild.GetAttribute("layer");
                }
                // A mask needs both attributes. Mask's constructor accepts the layer either as a
                // number or as an enum name, so "2" and a layer name both work.
                if (maskSlot != "" && maskLayer != "")
                {
                  slot.AddMask(maskSlot, maskLayer);
                }
              }
            }
          }
        }
        if(isBaseSlot == false)
          archetype.PreviewSlots.Add(slot);
        else
          archetype.BaseSlots.Add(slot);
      }
    }
  }

  private static void parseBaseSlots(XmlElement element, Archetype archetype)
  {
    parseSlots(element, archetype, true);
  }

  private static void parsePreviewSlots(XmlElement element, Archetype archetype)
  {
    parseSlots(element, archetype, false);
  }

  /// <summary>
  /// Reads an alt hair part. Unlike parseSlots, slot, layer and mesh are all optional here. A
  /// missing mesh leaves Name as the empty string, and unset slot and layer keep their enum
  /// defaults. Returns null for any element other than part.
  /// </summary>
  private static UMASlot parseAltSlot(XmlNode childNode)
  {
    XmlElement childElement = (XmlElement)childNode;
    if (childElement.Name != "part")
      return null;

    UMASlot slot = new UMASlot();

    if (childElement.HasAttribute("slot"))
    {
      slot.EquipmentSlot = EnumUtils.Parse<XMLData.Item.EnumEquipmentSlot>(childElement.GetAttribute("slot"), true);
    }
    if (childElement.HasAttribute("layer"))
    {
      slot.EquipmentLayer = EnumUtils.Parse<EquipmentLayers>(childElement.GetAttribute("layer"), true);
    }
    slot.Name = "";
    if (childElement.HasAttribute("mesh"))
    {
      slot.Name = childElement.GetAttribute("mesh");
    }
    
    string tex;
    string color = "white";
    if (childElement.HasAttribute("texture"))
    {
      tex = childElement.GetAttribute("texture");
      
      if (childElement.HasAttribute("color"))
      {
        color = childElement.GetAttribute("color");
      }
      slot.AddTexture(tex, color);
    }
    if (childElement.HasChildNodes)
    {
      foreach (XmlNode partChildNode in childElement.ChildNodes)
      {
        if (partChildNode.NodeType == XmlNodeType.Element)
        {
          XmlElement partChild = (XmlElement)partChildNode;
          if (partChild.Name == "texture")
          {
            tex = "";
						color = "white";
            if (partChild.HasAttribute("name"))
            {
              tex = partChild.GetAttribute("name");
              if (partChild.HasAttribute("color"))
              {
                color = partChild.GetAttribute("color");
              }
              slot.AddTexture(tex, color);
            }
          }
          else if (partChild.Name == "mask")
          {
            string maskSlot = "";
            string maskLayer = "";
            if (partChild.HasAttribute("slot"))
            {
              maskSlot = partChild.GetAttribute("slot");
            }
            if (partChild.HasAttribute("layer"))
            {
              maskLayer = partChild.GetAttribute("layer");
            }
            if (maskSlot != "" && maskLayer != "")
            {
              slot.AddMask(maskSlot, maskLayer);
            }
          }
        }
      }
    }
    
    return slot;
  }
  /// <summary>
  /// Every DNA value is first reset to 0.5, so genes not listed in the XML end up at 0.5. The
  /// dictionary maps each gene name to its index. If Names contains duplicates, the later index
  /// wins.
  /// </summary>
  private static void parseDna(XmlElement element, Archetype archetype)
  {
    Dictionary<string, int> dnaIndexDict = new Dictionary<string, int>();
    for (int j = 0; j < archetype.Dna.Count; j++)
    {
      archetype.Dna.SetValue(j, 0.5f);
      dnaIndexDict[archetype.Dna.Names[j]] = j;
    }
    foreach (XmlNode node in element.ChildNodes)
    {
      if (node.NodeType == XmlNodeType.Element)
      {
        XmlElement childElement = (XmlElement)node;
        if (childElement.Name == "gene" && childElement.HasAttribute("name"))
        {
          string name = childElement.GetAttribute("name");
          float value = 0.5f;
          // A value that is missing or fails to parse yields 0.5, whatever TryParseFloat left in
          // value. For example, value="abc" gives 0.5.
          if (childElement.HasAttribute("value") && !StringParsers.TryParseFloat(childElement.GetAttribute("value"), out value, 0, -1, NumberStyles.Any))
            value = 0.5f;
          // The names upperWeight and upperMuscle are stored under the genes weight and muscle. If
          // several gene elements target the same gene, the last one wins, and names not found in
          // the dictionary are ignored.
          if (name == "upperWeight")
            name = "weight";
          if (name == "upperMuscle")
            name = "muscle";
          if (dnaIndexDict.ContainsKey(name))
          {
            archetype.Dna.SetValue(dnaIndexDict[name], value);
          }
        }
      }
    }
  }

  /// <summary>
  /// Every pose name in ExpressionPlayer.PoseNames is first set to 0 in ExpressionValues. The blink
  /// and saccade settings change only when their attribute is present. A non-integer blink delay
  /// makes int.Parse throw.
  /// </summary>
  private static void parseExpression(XmlElement element, Archetype archetype)
  {
    Dictionary<string, int> exIndexDict = new Dictionary<string, int>();
    for (int j = 0; j < ExpressionPlayer.PoseNames.Length; j++)
    {
      archetype.ExpressionData.ExpressionValues[ExpressionPlayer.PoseNames[j]] = 0f;
      exIndexDict[ExpressionPlayer.PoseNames[j]] = j;
    }

    if (element.HasAttribute("blink"))
    {
      archetype.ExpressionData.BlinkingEnabled = StringParsers.ParseBool(element.GetAttribute("blink"));
    }
    if (element.HasAttribute("saccades"))
    {
      archetype.ExpressionData.SaccadesEnabled = StringParsers.ParseBool(element.GetAttribute("saccades"));
    }
    if (element.HasAttribute("blink_duration"))
    {
      archetype.ExpressionData.BlinkDuration = StringParsers.ParseFloat(element.GetAttribute("blink_duration"));
    }
    if (element.HasAttribute("blink_min_delay"))
    {
      archetype.ExpressionData.BlinkMinDelay = int.Parse(element.GetAttribute("blink_min_delay"));
    }
    if (element.HasAttribute("blink_max_delay"))
    {
      archetype.ExpressionData.BlinkMaxDelay = int.Parse(element.GetAttribute("blink_max_delay"));
    }

    foreach (XmlNode node in element.ChildNodes)
    {
      if (node.NodeType == XmlNodeType.Element)
      {
        XmlElement childElement = (XmlElement)node;
        if (childElement.Name == "gene" && childElement.HasAttribute("name"))
        {
          string name = childElement.GetAttribute("name");
          float value = 0f;
          // A value that fails to parse becomes 0, and a missing value attribute also leaves 0.
          if (childElement.HasAttribute("value") && !StringParsers.TryParseFloat(childElement.GetAttribute("value"), out value, 0, -1, NumberStyles.Any))
            value = 0f;
          
          // Only names in PoseNames are stored. Any other gene name is ignored, so
          // ExpressionValues never gains keys from this XML beyond the pose names.
          if (exIndexDict.ContainsKey(name))
          {
            archetype.ExpressionData.ExpressionValues[name] = value;
          }
        }
      }
    }
  }
}
