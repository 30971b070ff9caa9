/// <summary>
/// The value indexes UnitHighlightManager's highlight defs.
/// </summary>
public enum EUnitHighlightType
{
	BuffEnemy
}
