// Stands in for the Unity engine: AnimationClip, a named clip of a given length (no curves are kept).
namespace UnityEngine
{
	public class AnimationClip : Motion
	{
		/// <summary>The clip's length in seconds (0 for a blank clip).</summary>
		public float length { get; set; }
	}
}
