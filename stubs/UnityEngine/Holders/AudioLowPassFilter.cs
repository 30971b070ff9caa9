// Stands in for the Unity engine: AudioLowPassFilter, a holder of the filter's cutoff.
namespace UnityEngine
{
	public class AudioLowPassFilter : Behaviour
	{
		public float cutoffFrequency { get; set; } = 5000f;
	}
}
