/// <summary>
/// Painting state of an item
/// </summary>
public enum ItemPaintState {
	Unpainted,
	Painted,
	/// <summary>
	/// A livery chosen by the player never replaces this state.
	/// </summary>
	SpecialLivery,	// Item uses a special livery - can't be overridden by selected livery
	ItemSetLivery	// Special Item Set livery
}
