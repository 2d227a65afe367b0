// The archetypes screen: whether its preview shows an archetype or the player's profile, selecting an
// archetype, and reloading the archetypes from their file.
public class XUiC_ArchetypesWindowGroup : XUiController
{
	public Archetype archetype;

	public PlayerProfile playerProfile;

	public bool IsPlayerProfile = true;

	private XUiC_ArchetypePreviewWindow previewWindow;

	public override void Init()
	{
		base.Init();
		this.playerProfile = PlayerProfile.LoadLocalProfile();
		this.previewWindow = base.GetChildByType<XUiC_ArchetypePreviewWindow>();
	}

	// An unknown name is only reported; the preview keeps what it shows.
	public void SelectArchetype(string _name)
	{
		Archetype selected = Archetypes.Instance.GetArchetype(_name);
		if (selected == null)
		{
			Log.Warning("Archetype '" + _name + "' not found");
			return;
		}
		this.archetype = selected;
		this.IsPlayerProfile = false;
		this.previewWindow.ResetPreview();
	}

	// Reads the archetypes file again and shows the new version of the selected archetype.
	public void ReloadData()
	{
		Archetypes.Instance = null;
		Archetypes.AltHairSlots.Clear();
		ArchetypesFromXml.Load(new XmlFile("archetypes"), Archetype.ArchetypeBundle.None);
		if (this.archetype != null)
		{
			this.archetype = Archetypes.Instance.GetArchetype(this.archetype.Name) ?? this.archetype;
		}
		this.previewWindow.ResetPreview();
	}
}
