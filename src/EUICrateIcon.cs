/// <summary>
/// Crate icons in UIIcons.m_Crates, one per item quality and in the same order, so an ItemQuality
/// casts straight to its crate icon.
/// </summary>
public enum EUICrateIcon
{
	Common,
	Reinforced,
	Superior,
	Masterwork,
	Artifact
}
