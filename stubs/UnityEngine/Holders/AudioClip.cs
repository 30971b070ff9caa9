// Stands in for the Unity engine: AudioClip, a named sound of a given length (no samples are kept).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		/// <summary>The clip's length in seconds (0 for a blank clip).</summary>
		public float length { get; set; }
	}
}
