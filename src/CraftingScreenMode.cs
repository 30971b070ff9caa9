/// <summary>
/// What the forge screen shows: Crafting and Upgrading are its two modes; Normal, as an entry
/// mode, lets the screen pick the pipeline itself and start in Crafting.
/// </summary>
public enum CraftingScreenMode
{
	Normal,
	Crafting,
	Upgrading
}
