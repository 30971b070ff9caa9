/// <summary>
/// Two modes; Mecanim_Shooting is 0, so it is the default value.
/// </summary>
public enum ECharacterAnimMode
{
	Mecanim_Shooting,
	Legacy_Melee
}
