/// <summary>
/// Mesh draws the bullet mesh along its direction; otherwise a quad is billboarded to the camera.
/// </summary>
public enum BulletDefRenderType
{
	Mesh,
	Billboard
}
