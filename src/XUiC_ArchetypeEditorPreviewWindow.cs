/// <summary>
/// Reuses the archetype preview window's behavior unchanged, adding no members of its own.
/// </summary>
class XUiC_ArchetypeEditorPreviewWindow : XUiC_ArchetypePreviewWindow {
}
