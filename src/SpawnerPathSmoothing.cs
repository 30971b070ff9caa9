/// <summary>
/// Enum that picks 2D or 3D Catmull-Rom smoothing for spawner paths.
/// </summary>
public enum SpawnerPathSmoothing
{
	CatmullRom2D,
	CatmullRom3D,
}
