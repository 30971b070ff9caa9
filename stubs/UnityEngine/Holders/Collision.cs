// Stands in for the Unity engine: Collision, what a physics contact reports (none happen here).
namespace UnityEngine
{
	public class Collision
	{
		public Vector3 relativeVelocity { get; set; }
	}
}
