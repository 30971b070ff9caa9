/// <summary>
/// Bits of a spawner's flags int.
/// </summary>
public enum ESpawnerFlag
{
	DestroyNPCKnight = 0x1
}
