// Stands in for the Unity engine: Sprite, a named image holder (with its slice border).
namespace UnityEngine
{
	public class Sprite : Object
	{
		/// <summary>The sliced border sizes: left, bottom, right, top.</summary>
		public Vector4 border { get; set; }
	}
}
