// Stands in for the Unity engine: AudioListener, the ear of the scene; only the master volume is kept.
namespace UnityEngine
{
	public class AudioListener : AudioBehaviour
	{
		public static float volume { get; set; } = 1f;
	}
}
