// Stands in for the Unity engine: AudioBehaviour, the base of the audio components.
namespace UnityEngine
{
	public class AudioBehaviour : Behaviour
	{
	}
}
