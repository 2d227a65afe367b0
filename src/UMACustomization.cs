using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UMA;
using Random = UnityEngine.Random;

public class UMACustomization : MonoBehaviour, INGuiButtonOnClick
{
    private enum Tab
    {
        Body,
        Head
    }

    public Transform sliderPrefab; 
    public Transform colorPickerPrefab; 
    public Transform extrasPickerPrefab;
    public Transform btnHead;
    public Transform btnBody;
    public UMAData umaData;
    public UMADynamicAvatar umaDynamicAvatar;
    public bool editing = true;
    public CameraTrack cameraTrack;
    public UMADnaHumanoid umaDna;
    public UICheckbox cbxMale;
    public UICheckbox cbxFemale;

    public UISlider[] sliderControlList;

    private float[] sliderValues;

    private Tab currentTab;
    private bool isMale = true;
    public float SkinTone = 0.6f;
    public Color SkinColor = new Color(1f,1f,1f,1f);
    public Color HairColor = new Color(1f,1f,1f,1f);
    public Color EyeColor = new Color(1f,1f,1f,1f);

    public UMAGeneratorBase generator = null;
    public SlotLibrary slotLibrary = null;
    public OverlayLibrary overlayLibrary = null;
    public RaceLibrary raceLibrary = null;

    public RuntimeAnimatorController animationController = null;

    Archetype archetype = null;
    public float atlasResolutionScale;
    public bool randomDna;

    public GameObject UmaBase;

    public Color[] SkinColors;
    public Color[] HairColors;
    public Color[] EyeColors;

    public string[] HairSelectionsFemale;
    public string[] HairSelectionsMale;
    public string[] BeardSelectionsMale;

    Transform pickerHairColor = null;
    Transform pickerSkinColor = null;
    Transform pickerEyeColor = null;

    public SlotData HairSlot;
    public SlotData BeardSlot;

    public NGuiExtrasSelector HairSelector;
    public NGuiExtrasSelector BeardSelector;

    public static PlayerProfile currentPlayerProfile;

    public bool IsMale
    {
        get { return isMale; }
        set
        {
            isMale = value;
            // Changing the sex rebuilds the tab, so the hair and beard pickers match the new
            // lists.
            SetUpTab();
        }
    }

    public void Awake()
    {
        if (btnHead != null)
        {
            btnHead.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;
        }

        if (btnBody != null)
        {
            btnBody.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;
        }

        // Generate Color Palettes
        var SkinColorPalette = Resources.Load("Textures/UI/skinColors") as Texture2D;
        var HairColorPalette = Resources.Load("Textures/UI/hairColors") as Texture2D;
        var EyeColorPalette = Resources.Load("Textures/UI/eyeColors") as Texture2D;

        // Each palette is read from row 0 of its texture, one color per pixel column; the texture
        // must be readable, otherwise GetPixel fails.
        SkinColors = new Color[SkinColorPalette.width];
        for (int col = 0; col < SkinColors.Length; col++)
        {
            SkinColors[col] = SkinColorPalette.GetPixel(col, 0);
        }

        HairColors = new Color[HairColorPalette.width];
        for (int col = 0; col < HairColors.Length; col++)
        {
            HairColors[col] = HairColorPalette.GetPixel(col, 0);
        }

        EyeColors = new Color[EyeColorPalette.width];
        for (int col = 0; col < EyeColors.Length; col++)
        {
            EyeColors[col] = EyeColorPalette.GetPixel(col, 0);
        }

        HairSelectionsFemale = new string[]
        {
            "female_base_hair",
            "female_shaggy_hair",
            "female_mohawk",
            "unisex_hair_dreads",
            "unisex_hair_afro",
            "female_hair_bun",
            "female_hair_buns",
            "female_hair_choppy",
            "female_hair_long",
            "female_hair_ponytail03",
            "female_hair_edgy",
            "female_sideshave_hair",
            "female_hair_shaggy02",
            "female_ponytail",
            "unisex_hair_raider",
            "unisex_viking_braid",
            "none"
        };

        HairSelectionsMale = new string[]
        {
            "male_base_hair",
            "male_shaggy_hair",
            "male_mohawk",
            "unisex_hair_dreads",
            "unisex_hair_afro",
            "male_hair_short_shaggy",
            "male_hair_pomp",
            "male_hair_long_pomp",
            "male_hair_bun",
            "unisex_hair_raider",
            "male_hair_sideshave_longtop",
            "unisex_viking_braid",
            "none"
        };

        BeardSelectionsMale = new string[]
        {
            "male_lawman_mustache",
            "male_shaggy_beard",
            "male_shaggy_goatee",
            "male_spaniard_goatee",
            "male_regent_mustache",
            "male_beard_long_handlebar",
            "male_beard_walrus",
            "male_beast_beard",
            "male_mountain_man_beard",
            "male_wizard_beard",
            "none"
        };
    }

    public void OnEnable()
    {
        generator = UmaBase.GetComponentInChildren<UMAGeneratorBase>();
        slotLibrary = UmaBase.GetComponentInChildren<SlotLibrary>();
        overlayLibrary = UmaBase.GetComponentInChildren<OverlayLibrary>();
        raceLibrary = UmaBase.GetComponentInChildren<RaceLibrary>();

        HairSlot = null;
        BeardSlot = null;

        // The previous preview avatar is destroyed so each time the screen is enabled only one
        // generated character exists.
        if (cameraTrack.target != null)
            Destroy(cameraTrack.target.gameObject);

        cameraTrack.target = GenerateOneUMA(isMale);
    
        currentTab = Tab.Body;

        if (currentTab == Tab.Body)
        {
            btnBody.GetComponent<UISprite>().color = Color.white;
            btnHead.GetComponent<UISprite>().color = Color.grey;
            btnBody.GetComponent<Collider>().enabled = false;
            btnHead.GetComponent<Collider>().enabled = true;
        }
        else if (currentTab == Tab.Head)
        {
            btnHead.GetComponent<UISprite>().color = Color.white;
            btnBody.GetComponent<UISprite>().color = Color.grey;
            btnHead.GetComponent<Collider>().enabled = false;
            btnBody.GetComponent<Collider>().enabled = true;
        }

        // A static profile, when set, supplies the DNA for the sliders and the avatar in place of
        // the DNA of the freshly generated avatar.
        if (currentPlayerProfile != null)
        {
            umaDna = currentPlayerProfile.Dna;
            umaData.umaRecipe.ClearDna();
            umaData.umaRecipe.AddDna(umaDna);
        }

        SetUpTab();
        needsInit = true;
        // The generator is flagged with the dedicated-server state of GameManager.
        generator.IsDedicatedServer = GameManager.IsDedicatedServer;
    }

    public void SetUpTab()
    {   
        // Handlers are detached before the sliders are destroyed so that a destroyed slider no
        // longer calls TransferValues.
        for (int i = 0; i < umaDna.Names.Length; i++)
        {
            var findChild = transform.Find(umaDna.Names[i]);
            if (findChild != null)
            {
                EventDelegate.Remove(findChild.GetComponent<UISlider>().onChange, TransferValues);
                Destroy(findChild.gameObject);
            }
        }

        // Every remaining child is destroyed, including color and extras pickers; Destroy is
        // deferred to the end of the frame, so Find can still return old controls during this
        // frame.
        for (int i = 0; i < transform.childCount; i++)
        {
            Destroy(transform.GetChild(i).gameObject);
        }

        if (currentTab == Tab.Head)
        {
            InstantiateSlider("headSize", 0, 0);
            InstantiateSlider("headWidth", 1, 0);

            InstantiateSlider("foreheadSize", 0, 1);
            InstantiateSlider("foreheadPosition", 1, 1);

            InstantiateSlider("earsSize", 0, 2);
            InstantiateSlider("earsPosition", 1, 2);
            InstantiateSlider("earsRotation", 2, 2);

            InstantiateSlider("cheekSize", 0, 3);
            InstantiateSlider("cheekPosition", 1, 3);
            InstantiateSlider("lowCheekPronounced", 2, 3);
            InstantiateSlider("lowCheekPosition", 0, 4);

            InstantiateSlider("noseSize", 0, 5);
            InstantiateSlider("noseCurve", 1, 5);
            InstantiateSlider("noseWidth", 2, 5);
            InstantiateSlider("noseInclination", 0, 6);
            InstantiateSlider("nosePosition", 1, 6);
            InstantiateSlider("nosePronounced", 2, 6);
            InstantiateSlider("noseFlatten", 0, 7);

            InstantiateSlider("eyeSize", 0, 8);
            InstantiateSlider("eyeRotation", 1, 8);
            InstantiateSlider("lipsSize", 2, 8);

            InstantiateSlider("mouthSize", 0, 9);
            InstantiateSlider("mandibleSize", 1, 9);

            InstantiateSlider("jawsSize", 0, 10);
            InstantiateSlider("jawsPosition", 1, 10);
            InstantiateSlider("neckThickness", 2, 10);

            InstantiateSlider("chinSize", 0, 11);
            InstantiateSlider("chinPronounced", 1, 11);
            InstantiateSlider("chinPosition", 2, 11);

            // Each palette must hold at least one pixel, since element 0 is used as the starting
            // value.
            InstantiateColorPicker("eyeColor", EyeColors, EyeColors[0], 0f, 12.5f);
            InstantiateColorPicker("hairColor", HairColors, HairColors[0], 0f, 14f);

            // Only males get a beard picker; the female branch leaves BeardSelector holding its
            // previous value.
            if (isMale)
            {
                HairSelector = InstantiateExtrasPicker("Hair", HairSelectionsMale, 0, 23);
                BeardSelector = InstantiateExtrasPicker("Facial Hair", BeardSelectionsMale, 0, 25);
            }
            else
            {
                HairSelector = InstantiateExtrasPicker("Hair", HairSelectionsFemale, 0, 23);
            }

            // The new controls are filled from the current DNA, colors and slots right after they
            // are built.
            ReceiveValues();
        }
        else if (currentTab == Tab.Body)
        {
            InstantiateSlider("muscle", 0, 0);
            InstantiateSlider("weight", 1, 0);

            InstantiateSlider("handsSize", 0, 1);
            InstantiateSlider("feetSize", 1, 1);

            InstantiateSlider("gluteusSize", 0, 2);

            InstantiateSlider("breastSize", 1, 2);

            InstantiateColorPicker("skinColor", SkinColors, SkinColors[0], 0f, 4f);

            ReceiveValues();
        }
    }

    bool needsInit = false;

    public void Update()
    {
        if (cameraTrack.target == null)
            return;

        // The sliders are set from the DNA on the frame after OnEnable, once the avatar created
        // there has a target to work with.
        if (needsInit)
        {
            ReceiveValues();
            needsInit = false;
        }

        // Root motion is forced off every frame so the previewed avatar stays in place while it
        // animates.
        var anim = cameraTrack.target.GetComponent<Animator>();
        if ((anim != null) && (anim.applyRootMotion))
        {
                anim.applyRootMotion = false;
        }

        // The first frame that has a target binds umaData from it; slider handlers are removed
        // first so the Add calls below do not register them twice.
        if (!umaData)
        {
            for (int i = 0; i < umaDna.Names.Length; i++)
            {
                var findChild = transform.Find(umaDna.Names[i]);
                if (findChild != null)
                {
                    EventDelegate.Remove(findChild.GetComponent<UISlider>().onChange, TransferValues);
                }
            }

            umaData = cameraTrack.target.GetComponent<UMAData>();
            setArchetypeData();
        }

        // umaDna is reread every frame from umaData, so it follows whatever DNA object the recipe
        // currently holds.
        umaDna = umaData.GetDna<UMADnaHumanoid>();

        // The sliders are synced and the shape refreshed only while the UMA is not dirty, which
        // avoids piling up rebuilds while one is pending.
        if (umaData && umaDna != null && !umaData.dirty)
        {
            for (int i = 0; i < umaDna.Names.Length; i++)
            {
                Transform findChild = transform.Find(umaDna.Names[i]);

                if (findChild != null)
                {
                    UISlider findSlider = findChild.GetComponent<UISlider>();

                    findChild.transform.Find("lblValue").GetComponent<UILabel>().text = findSlider.value.ToCultureInvariantString().Substring(0,Mathf.Min(findSlider.value.ToCultureInvariantString().Length, 4));
                    // This runs every clean frame; NGUI's EventDelegate.Add skips a delegate that
                    // is already in the list, so the handler does not multiply.
                    EventDelegate.Add(findSlider.onChange, TransferValues);
                }
            }

            if (editing)
            {
                ReceiveValues();
                UpdateUMAShape();
            }
        }
    }

    public void AvatarSetup()
    {
        umaDynamicAvatar = umaData.gameObject.GetComponent<UMADynamicAvatar>();
        umaDna = umaData.umaRecipe.GetDna<UMADnaHumanoid>();
        RegenerateUMAShapes();
        ReceiveValues();

        if (umaDna != null)
        {
            for (int i = 0; i < umaDna.Names.Length; i++)
            {
                var findChild = transform.Find(umaDna.Names[i]);

                if (findChild != null)
                {
                    UISlider findSlider = findChild.GetComponent<UISlider>();
                    
                    findChild.transform.Find("lblValue").GetComponent<UILabel>().text = findSlider.value.ToCultureInvariantString().Substring(0,Mathf.Min(findSlider.value.ToCultureInvariantString().Length, 4));
                    EventDelegate.Add(findChild.GetComponent<UISlider>().onChange, TransferValues);
                }
            }
        }
    }

    public NGuiExtrasSelector InstantiateExtrasPicker(string _name, string[] _slots, int X, int Y)
    {
        Transform control = Instantiate(extrasPickerPrefab, Vector3.zero, Quaternion.identity) as Transform;
        control.parent = transform;
        control.gameObject.name = _name;

        var eSelector = control.GetComponent("NGuiExtrasSelector") as NGuiExtrasSelector;

        eSelector.SelectionSlots = _slots;
        // Hair starts on the first entry and facial hair starts on the last entry, which is "none"
        // in the beard list.
        if (_name == "Hair")
        {
            eSelector.SelectedIndex = 0;
            eSelector.Value = _slots[0];
        }
        else if (_name == "Facial Hair")
        {
            // An empty slot array throws here, because the index becomes -1.
            eSelector.SelectedIndex = _slots.Length - 1;
            eSelector.Value = _slots[_slots.Length - 1];
        }
        control.GetComponent<NGuiButtonOnClickHandler>().OnClickDelegate = this;

        (control.Find("lblName").GetComponent("UILabel") as UILabel).text = Localization.Get(_name);
        // Grid placement: column X moves by 320 units and row Y by 36, so (0, 23) sits at (50,
        // -928).
        control.transform.localPosition = new Vector3(50 + X * 320, -100 - Y * 36, 0);
        control.transform.localScale = Vector3.one;
        control.gameObject.SetActive(true);

        return eSelector;
    }

    public void InstantiateColorPicker(string _name, Color[] _colors, Color _defaultColor, float X, float Y)
    {
        Transform control = Instantiate(colorPickerPrefab, Vector3.zero, Quaternion.identity) as Transform;

        control.parent = transform;
        control.gameObject.name = _name;

        var colorpicker = control.GetComponent<NGuiColorPicker>();

        colorpicker.Colors = _colors;
        colorpicker.Value = _defaultColor;

        colorpicker.OnClickDelegate = this;

        if (_name == "hairColor")
        {
            pickerHairColor = control;
        }
        else if (_name == "skinColor")
        {
            pickerSkinColor = control;
        }
        else if (_name == "eyeColor")
        {
            pickerEyeColor = control;
        }

        (control.Find("lblName").GetComponent("UILabel") as UILabel).text = Localization.Get(_name);
        // Column X moves by 160 units and row Y by 50; fractional rows are allowed, so Y = 12.5
        // gives -780.
        control.transform.localPosition = new Vector3(210 + X * 160.0f, -155 - Y * 50f, 0);
        control.transform.localScale = Vector3.one;
        control.gameObject.SetActive(true);
    }

    public UISlider InstantiateSlider(string name, int X, int Y)
    {
        Transform control = Instantiate(sliderPrefab, Vector3.zero, Quaternion.identity) as Transform;
        control.parent = transform;
        // The control is named after the DNA field, because the loops match sliders to DNA entries
        // with transform.Find on that name.
        control.gameObject.name = name;

        var slider = control.GetComponent("UISlider") as UISlider;
        // The slider starts at the midpoint and is overwritten by ReceiveValues once a DNA is
        // bound.
        slider.value = .5f;

        (control.Find("lblName").GetComponent("UILabel") as UILabel).text = Localization.Get(name);
        // Sliders sit on a 300-by-54 grid; (2, 11) gives (650, -694).
        control.transform.localPosition = new Vector3(50+X*300, -100 - Y * 54, 0);
        control.transform.localScale = Vector3.one;
        control.gameObject.SetActive(true);

        return slider;
    }

    public void UpdateUMAAtlas()
    {
        umaData.isTextureDirty = true;
        umaData.Dirty();
    }

    public void UpdateUMAShape()
    {
        umaData.isShapeDirty = true;
        umaData.Dirty();
    }

    public void UpdateAll()
    {
        umaData.Dirty(true, true, true);
    }

    public UMADnaHumanoid GetDNAFromProfile()
    {
        return PlayerProfile.LoadLocalProfile().Dna;
    }

    public void ReceiveValues()
    {
        if (umaDna != null)
        {
            for (int i = 0; i < umaDna.Names.Length; i++)
            {
                var findChild = transform.Find(umaDna.Names[i]);

                if (findChild != null)
                {
                    // This assumes Names and Values of the DNA line up index for index.
                    findChild.GetComponent<UISlider>().value = umaDna.Values[i];
                }
            }
        }

        if (pickerHairColor != null)
        {
            pickerHairColor.GetComponent<NGuiColorPicker>().Value = HairColor;
        }

        if (pickerSkinColor != null)
        {
            pickerSkinColor.GetComponent<NGuiColorPicker>().Value = SkinColor;
        }

        if (pickerEyeColor != null)
        {
            pickerEyeColor.GetComponent<NGuiColorPicker>().Value = EyeColor;
        }

        if (HairSelector != null)
        {
            if (HairSlot != null)
            {
                // SetValueNoUpdate changes what the selector shows without firing a click back
                // into NGuiButtonOnClick.
                HairSelector.SetValueNoUpdate(HairSlot.asset.slotName);
            }
            else
            {
                HairSelector.SetValueNoUpdate("none");
            }
        }

        if (BeardSelector != null)
        {
            if (BeardSlot != null)
            {
                BeardSelector.SetValueNoUpdate(BeardSlot.asset.slotName);
            }
            else
            {
                BeardSelector.SetValueNoUpdate("none");
            }
        }
    }

    public void TransferValues()
    {
        if (umaDna != null)
        {
            // Moving a slider turns editing back on, so Update keeps pushing the values and
            // refreshing the shape.
            editing = true;

            // UIProgressBar.current is the slider whose onChange is firing now; the slider is
            // matched to a DNA entry by its GameObject name.
            UISlider mySlider = UIProgressBar.current as UISlider;
            if (mySlider != null)
            {
                for (int i = 0; i < umaDna.Names.Length; i++)
                {
                    if (umaDna.Names[i] == mySlider.transform.name)
                    {
                        umaDna.SetValue(i, mySlider.value);

                        var s = mySlider.GetComponent<UISlider>();
                        ((UILabel)mySlider.transform.Find("lblValue").GetComponent("UILabel")).text = s.value.ToCultureInvariantString().Substring(0,Mathf.Min(s.value.ToCultureInvariantString().Length, 4));

                        UpdateUMAShape();
                        return;
                    }
                }
            }
        }
    }

    private void setArchetypeData()
    {
        // This rebuilds from the archetype saved in the local profile, but uses the colors and
        // slots currently held by this screen.
        PlayerProfile profile = PlayerProfile.LoadLocalProfile();
        Archetype archetype = Archetypes.Instance.GetArchetype(profile.Archetype);

        PlayerProfile tempProfile = new PlayerProfile();
        tempProfile.Dna = umaData.GetDna<UMADnaHumanoid>();
        tempProfile.HairColor = HairColor;
        tempProfile.HairName = HairSlot != null ? HairSlot.asset.slotName : "";
        tempProfile.BeardName = BeardSlot != null ? BeardSlot.asset.slotName : "";
        tempProfile.EyeColor = EyeColor;
        tempProfile.Archetype = archetype.Name;
        tempProfile.SkinColor = SkinColor;

        Archetypes.BuildUMA(archetype, umaData, slotLibrary, overlayLibrary, null, "", false, true, HairColor, EyeColor, SkinColor, tempProfile);
    }

    public void NGuiButtonOnClick(Transform _t)
    {
        if (_t == btnBody)
        {
            currentTab = Tab.Body;
            btnBody.GetComponent<UISprite>().color = Color.white;
            btnHead.GetComponent<UISprite>().color = Color.grey;
            btnBody.GetComponent<Collider>().enabled = false;
            btnHead.GetComponent<Collider>().enabled = true;
            SetUpTab();

            return;
        }
        else if (_t == btnHead)
        {
            currentTab = Tab.Head;
            btnHead.GetComponent<UISprite>().color = Color.white;
            btnBody.GetComponent<UISprite>().color = Color.grey;
            btnHead.GetComponent<Collider>().enabled = false;
            btnBody.GetComponent<Collider>().enabled = true;
            SetUpTab();

            return;
        }
        else if (_t == pickerHairColor)
        {
            var colorPicker = _t.GetComponent<NGuiColorPicker>();
            HairColor = colorPicker.Value;
            // A color change rebuilds the whole recipe, since overlay colors are applied during
            // slot definition.
            DefineSlots();
            UpdateAll();
            return;
        }
        else if (_t == pickerSkinColor)
        {
            var colorPicker = _t.GetComponent<NGuiColorPicker>();
            SkinColor = colorPicker.Value;
            DefineSlots();
            UpdateAll();
            return;
        }
        else if (_t == pickerEyeColor)
        {
            var colorPicker = _t.GetComponent<NGuiColorPicker>();
            EyeColor = colorPicker.Value;
            DefineSlots();
            UpdateAll();
            return;
        }
        else if (_t.GetComponent<NGuiExtrasSelector>() != null)
        {
            // Extras pickers are told apart by the GameObject name set in InstantiateExtrasPicker.
            string resourceSlot = _t.name;
            if (resourceSlot == "Hair")
            {
                string hairSlot = _t.GetComponent<NGuiExtrasSelector>().Value;
                // A name with no matching slot, such as "none", clears the choice.
                if (slotLibrary.ContainsSlot(hairSlot))
                {
                    HairSlot = slotLibrary.InstantiateSlot(hairSlot);
                }
                else
                {
                    HairSlot = null;
                }
            }
            else if (resourceSlot == "Facial Hair")
            {
                string beardSlot = _t.GetComponent<NGuiExtrasSelector>().Value;
                if (slotLibrary.ContainsSlot(beardSlot))
                {
                    BeardSlot = slotLibrary.InstantiateSlot(beardSlot);
                }
                else
                {
                    BeardSlot = null;
                }
            }
            DefineSlots();
            UpdateAll();
            return;
        }
    }

    public void RegenerateUMAShapes()
    {
        if (umaDna != null)
        {
            umaDna.height = Random.Range(0.3f, 0.5f);

            umaDna.headSize = Random.Range(0.485f, 0.515f);
            umaDna.headWidth = Random.Range(0.4f, 0.6f);
            umaDna.neckThickness = Random.Range(0.495f, 0.51f);

            if (isMale)
            {
                // Random.Range with int arguments excludes the upper bound, so every entry in the
                // list, "none" included, can be picked.
                string hairSlot = HairSelectionsMale[Random.Range(0, HairSelectionsMale.Length)];
                string beardSlot = BeardSelectionsMale[Random.Range(0, BeardSelectionsMale.Length)];

                if (slotLibrary.ContainsSlot(hairSlot))
                {
                    HairSlot = slotLibrary.InstantiateSlot(hairSlot);
                }
                else
                {
                    HairSlot = null;
                }

                if (slotLibrary.ContainsSlot(beardSlot))
                {
                    BeardSlot = slotLibrary.InstantiateSlot(beardSlot);
                }
                else
                {
                    BeardSlot = null;
                }
            }
            else
            {
                string hairSlot = HairSelectionsFemale[Random.Range(0, HairSelectionsFemale.Length)];
                if (slotLibrary.ContainsSlot(hairSlot))
                {
                    HairSlot = slotLibrary.InstantiateSlot(hairSlot);
                }
                else
                {
                    HairSlot = null;
                }
            }

            // Races are checked by name: males keep a fixed waist of 0.5 and a wider leg spread,
            // while other races get a random waist.
            if (umaData.umaRecipe.raceData.raceName == "HumanMale")
            {
                umaDna.handsSize = Random.Range(0.485f, 0.515f);
                umaDna.feetSize = Random.Range(0.485f, 0.515f);
                umaDna.legSeparation = Random.Range(0.4f, 0.6f);
                umaDna.waist = 0.5f;
            }
            else
            {
                umaDna.handsSize = Random.Range(0.485f, 0.515f);
                umaDna.feetSize = Random.Range(0.485f, 0.515f);
                umaDna.legSeparation = Random.Range(0.485f, 0.515f);
                umaDna.waist = Random.Range(0.3f, 0.8f);
            }

            umaDna.armLength = Random.Range(0.485f, 0.515f);
            umaDna.forearmLength = Random.Range(0.485f, 0.515f);

            umaDna.armWidth = Random.Range(0.3f, 0.8f);
            umaDna.forearmWidth = Random.Range(0.3f, 0.8f);

            umaDna.upperMuscle = Random.Range(0f, 1f);
            // Upper weight follows muscle within ±0.2 and is clamped to [0, 1]; for example,
            // muscle 0.95 plus 0.15 gives 1.1, which becomes 1.
            umaDna.upperWeight = Random.Range(-0.2f, 0.2f) + umaDna.upperMuscle;
            if (umaDna.upperWeight > 1)
                umaDna.upperWeight = 1;
            if (umaDna.upperWeight < 0)
                umaDna.upperWeight = 0;

            // Lower muscle follows upper muscle within ±0.2, and lower weight follows upper weight
            // within ±0.1; both are clamped to [0, 1].
            umaDna.lowerMuscle = Random.Range(-0.2f, 0.2f) + umaDna.upperMuscle;
            if (umaDna.lowerMuscle > 1)
                umaDna.lowerMuscle = 1;
            if (umaDna.lowerMuscle < 0)
                umaDna.lowerMuscle = 0;
            umaDna.lowerWeight = Random.Range(-0.1f, 0.1f) + umaDna.upperWeight;
            if (umaDna.lowerWeight > 1)
                umaDna.lowerWeight = 1;
            if (umaDna.lowerWeight < 0)
                umaDna.lowerWeight = 0;


            umaDna.belly = umaDna.upperWeight;
            umaDna.legsSize = Random.Range(0.4f, 0.6f);
            
            umaDna.gluteusSize = Random.Range(0.4f, 0.6f);

            umaDna.earsSize = Random.Range(0.3f, 0.8f);
            umaDna.earsPosition = Random.Range(0.3f, 0.8f);
            umaDna.earsRotation = Random.Range(0.3f, 0.8f);

            umaDna.noseSize = Random.Range(0.3f, 0.8f);
            umaDna.noseCurve = Random.Range(0.3f, 0.8f);
            umaDna.noseWidth = Random.Range(0.3f, 0.8f);
            umaDna.noseInclination = Random.Range(0.3f, 0.8f);
            umaDna.nosePosition = Random.Range(0.3f, 0.8f);
            umaDna.nosePronounced = Random.Range(0.3f, 0.8f);
            umaDna.noseFlatten = Random.Range(0.3f, 0.8f);

            umaDna.chinSize = Random.Range(0.3f, 0.8f);
            umaDna.chinPronounced = Random.Range(0.3f, 0.8f);
            umaDna.chinPosition = Random.Range(0.3f, 0.8f);

            umaDna.mandibleSize = Random.Range(0.45f, 0.52f);

            umaDna.jawsSize = Random.Range(0.3f, 0.8f);
            umaDna.jawsPosition = Random.Range(0.3f, 0.8f);

            umaDna.cheekSize = Random.Range(0.3f, 0.8f);
            umaDna.cheekPosition = Random.Range(0.3f, 0.8f);
            umaDna.lowCheekPronounced = Random.Range(0.3f, 0.8f);
            umaDna.lowCheekPosition = Random.Range(0.3f, 0.8f);

            umaDna.foreheadSize = Random.Range(0.3f, 0.8f);
            umaDna.foreheadPosition = Random.Range(0.15f, 0.65f);

            umaDna.lipsSize = Random.Range(0.3f, 0.8f);

            umaDna.mouthSize = Random.Range(0.3f, 0.8f);

            umaDna.eyeRotation = Random.Range(0.3f, 0.8f);
            umaDna.eyeSize = Random.Range(0.3f, 0.8f);

            umaDna.breastSize = Random.Range(0.3f, 0.8f);

            DefineSlots();
        }
    }

    public void RandomizeColors()
    {
        SkinColor = SkinColors[Random.Range(0, SkinColors.Length)];
        HairColor = HairColors[Random.Range(0, HairColors.Length)];
        EyeColor = EyeColors[Random.Range(0, EyeColors.Length)];
    }

    private const string preFemale = "female_";
    private const string preMale = "male_";
    private const string preUni = "unisex_";

    /// <summary>
    /// Resolution order: the exact name first, then the name with a sex prefix, then the name with
    /// "unisex_"; an empty string means nothing matched.
    /// </summary>
    protected string getMeshName(bool isMale, string name)
    {
        if (slotLibrary.ContainsSlot(name))
        {
            return name;
        }
        string n = (isMale ? preMale : preFemale) + name;
        if (!slotLibrary.ContainsSlot(n))
        {
            n = preUni + name;
        }
        if (!slotLibrary.ContainsSlot(n))
        {
            n = "";
        }
        return n;
    }

    /// <summary>
    /// The same prefix fallback as for meshes, applied to the overlay library.
    /// </summary>
    protected string getOverlayName(bool isMale, string name)
    {
        if (overlayLibrary.ContainsOverlay(name))
        {
            return name;
        }
        string n = (isMale ? preMale : preFemale) + name;
        if (!overlayLibrary.ContainsOverlay(n))
        {
            n = preUni + name;
        }
        if (!overlayLibrary.ContainsOverlay(n))
        {
            n = "";
        }
        return n;
    }

    public void DefineSlots()
    {
        if (isMale)
        {
            archetype = Archetypes.Instance.GetArchetype("BaseMale");
        }
        else
        {
            archetype = Archetypes.Instance.GetArchetype("BaseFemale");
        }

        if (umaData != null)
        {
            // The recipe DNA is replaced with the edited umaDna before BuildUMA runs, so the build
            // sees the slider values rather than stale DNA.
            umaData.umaRecipe.ClearDna();
            umaData.umaRecipe.AddDna(umaDna);
        }

        PlayerProfile profile = new PlayerProfile();
        // DefineSlots dereferences umaData here even though the block above checks it for null, so
        // it must only be called once an avatar exists.
        profile.Dna = umaData.GetDna<UMADnaHumanoid>();
        profile.HairColor = HairColor;
        profile.HairName = HairSlot != null ? HairSlot.asset.slotName : "";
        profile.BeardName = BeardSlot != null ? BeardSlot.asset.slotName : "";
        profile.EyeColor = EyeColor;
        profile.Archetype = archetype.Name;
        profile.SkinColor = SkinColor;

        Archetypes.BuildUMA(archetype, umaData, slotLibrary, overlayLibrary, null, "", false, true, HairColor, EyeColor, SkinColor, profile);
        if (archetype.CanCustomize)
        {
            // 8 == hair for both sexes
            int hairSlot = 8;

            if (HairSlot != null && slotLibrary.ContainsSlot(HairSlot.asset.slotName))
            {
                SlotData hairData = slotLibrary.InstantiateSlot(HairSlot.asset.slotName);

                // A hair slot whose asset has no tags gets no overlays and is not placed at all,
                // so the slot keeps whatever BuildUMA left there.
                if (hairData != null && hairData.asset.tags.Length != 0)
                {
                    for (int i = 0; i < hairData.asset.tags.Length; i++)
                    {
                        OverlayData overlayHair = overlayLibrary.InstantiateOverlay(hairData.asset.tags[i]);
                        // Each tag on the slot asset names an overlay; every overlay is tinted
                        // with HairColor on channel 0, and beards reuse HairColor as well.
                        overlayHair.SetColor(0, HairColor);
                        hairData.AddOverlay(overlayHair);
                    }

                    umaData.umaRecipe.SetSlot(hairSlot, hairData);
                }
            }
            else
            {
                // Clearing the slot by index removes any hair the archetype build put there, so
                // choosing "none" leaves the head bare.
                umaData.umaRecipe.slotDataList[hairSlot] = null;
            }

            // 26 == beards for men
            int beardSlot = 26;

            // The beard is only placed for males; for females, or when no beard is chosen, slot 26
            // is cleared.
            if (isMale && BeardSlot != null && slotLibrary.ContainsSlot(BeardSlot.asset.slotName))
            {
                SlotData beardData = slotLibrary.InstantiateSlot(BeardSlot.asset.slotName);

                if (beardData != null && beardData.asset.tags.Length != 0)
                {
                    for (int i = 0; i < beardData.asset.tags.Length; i++)
                    {
                        OverlayData overlayBeard = overlayLibrary.InstantiateOverlay(beardData.asset.tags[i]);
                        overlayBeard.SetColor(0, HairColor);
                        beardData.AddOverlay(overlayBeard);
                    }

                    umaData.umaRecipe.SetSlot(beardSlot, beardData);
                }
            }
            else
            {
                umaData.umaRecipe.slotDataList[beardSlot] = null;
            }
        }

        UpdateAll();
    }

    public void SetUMAData()
    {
        
    }

    public void GenerateUMAShapes()
    {
        // A DNA is created only when none exists, and it replaces all recipe DNA so the avatar has
        // exactly one.
        if (umaDna == null)
        {
            umaDna = new UMADnaHumanoid();

            umaData.umaRecipe.ClearDna();
            umaData.umaRecipe.AddDna(umaDna);
        }
    }

    public Transform GenerateUMAFromProfile()
    {
        return GenerateUMAFromProfile(false, false);
    }

    public Transform GenerateUMAFromProfile(bool _isMale)
    {
        return GenerateUMAFromProfile(true, _isMale);
    }

    /// <summary>
    /// When _overrideSex is false, the sex stored in the profile decides; otherwise _isMale
    /// decides.
    /// </summary>
    public Transform GenerateUMAFromProfile(bool _overrideSex, bool _isMale)
    {
        PlayerProfile profile = PlayerProfile.LoadLocalProfile();

        GameObject newUMA = new GameObject("Generated Character");
        newUMA.transform.parent = this.transform.parent;
        umaDynamicAvatar = newUMA.AddComponent<UMADynamicAvatar>();
        umaDynamicAvatar.Initialize();
        umaData = umaDynamicAvatar.umaData;
        umaDna = profile.Dna;

        umaDynamicAvatar.umaGenerator = generator;
        umaData.umaGenerator = generator;
        var umaRecipe = umaDynamicAvatar.umaData.umaRecipe;

        // At this point the sliders take the profile DNA, but the pickers still show the previous
        // colors, which are assigned just below.
        ReceiveValues();
        HairColor = profile.HairColor;
        SkinColor = profile.SkinColor;
        EyeColor = profile.EyeColor;

        if (!_overrideSex)
        {
            isMale = profile.IsMale;
        }
        else
        {
            isMale = _isMale;
        }

        if (isMale)
        {
            umaRecipe.SetRace(raceLibrary.GetRace("HumanMale"));

            // Slots are only set when the profile names exist in the library; otherwise HairSlot
            // and BeardSlot are cleared.
            if (slotLibrary.ContainsSlot(profile.HairName))
            {
                HairSlot = slotLibrary.InstantiateSlot(profile.HairName);
            }
            else
            {
                HairSlot = null;
            }

            if (slotLibrary.ContainsSlot(profile.BeardName))
            {
                BeardSlot = slotLibrary.InstantiateSlot(profile.BeardName);
            }
            else
            {
                BeardSlot = null;
            }
        }
        else
        {
            umaRecipe.SetRace(raceLibrary.GetRace("HumanFemale"));

            if (slotLibrary.ContainsSlot(profile.HairName))
            {
                HairSlot = slotLibrary.InstantiateSlot(profile.HairName);
            }
            else
            {
                HairSlot = null;
            }
        }

        // DefineSlots needs umaData, colors, sex and slots to be set first, so this call has to
        // stay after those assignments.
        DefineSlots();
        GenerateUMAShapes();

        if(animationController != null)
            umaDynamicAvatar.animationController = animationController;

        // UpdateNewRace(true) is called after the race, slots and generator are set, so the avatar
        // is built with them.
        umaDynamicAvatar.UpdateNewRace(true);

        DisableRagdolling(newUMA.transform);

        return newUMA.transform;
    }

    /// <summary>
    /// The isMale parameter hides the field: it picks the race and lists, while the field still
    /// decides the archetype in DefineSlots.
    /// </summary>
    public Transform GenerateOneUMA(bool isMale)
    {
        GameObject newUMA = new GameObject("Generated Character");
        newUMA.transform.parent = this.transform.parent;
        UMADynamicAvatar avatar = newUMA.AddComponent<UMADynamicAvatar>();
        avatar.Initialize();
        umaData = avatar.umaData;

        umaDna = new UMADnaHumanoid();
        umaData.umaRecipe.AddDna(umaDna);

        if (isMale)
        {
            umaData.umaRecipe.raceData = raceLibrary.GetRace("HumanMale");
        }
        else
        {
            umaData.umaRecipe.raceData = raceLibrary.GetRace("HumanFemale");
        }

        avatar.umaGenerator = generator;
        umaData.umaGenerator = generator;
        var umaRecipe = avatar.umaData.umaRecipe;

        if (isMale)
        {
            umaRecipe.SetRace(raceLibrary.GetRace("HumanMale"));

            string hair = HairSelectionsMale[Random.Range(0, HairSelectionsMale.Length)];
            string beard = BeardSelectionsMale[Random.Range(0, BeardSelectionsMale.Length)];

            if (slotLibrary.ContainsSlot(hair))
            {
                HairSlot = slotLibrary.InstantiateSlot(hair);
            }
            else
            {
                HairSlot = null;
            }

            if (slotLibrary.ContainsSlot(beard))
            {
                BeardSlot = slotLibrary.InstantiateSlot(beard);
            }
            else
            {
                BeardSlot = null;
            }
        }
        else
        {
            umaRecipe.SetRace(raceLibrary.GetRace("HumanFemale"));

            string hair = HairSelectionsFemale[Random.Range(0, HairSelectionsFemale.Length)];
            if (slotLibrary.ContainsSlot(hair))
            {
                HairSlot = slotLibrary.InstantiateSlot(hair);
            }
            else
            {
                HairSlot = null;
            }
        }

        // Colors are chosen before DefineSlots so that the overlays are built with the random
        // colors.
        RandomizeColors();

        DefineSlots();
        SetUMAData();
        GenerateUMAShapes();

        if(animationController != null)
            avatar.animationController = animationController;

        avatar.UpdateNewRace(true);

        DisableRagdolling(newUMA.transform);

        return newUMA.transform;
    }

    /// <summary>
    /// Every Rigidbody in the hierarchy is made kinematic so physics does not move the preview
    /// avatar.
    /// </summary>
    private void DisableRagdolling(Transform _t)
    {
        Rigidbody rb = _t.GetComponent<Rigidbody>();
        if (rb != null)
        {
            rb.isKinematic = true;
        }

        foreach (Transform t in _t)
        {
            DisableRagdolling(t);
        }
    }
}
