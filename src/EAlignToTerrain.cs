/// <summary>
/// Three modes; None is 0, so an unset field means None.
/// </summary>
public enum EAlignToTerrain
{
	None,
	FourPointTank,
	FourPointWheeled
}
