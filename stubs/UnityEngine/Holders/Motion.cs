// Stands in for the Unity engine: Motion, the base of animation clips.
namespace UnityEngine
{
	public class Motion : Object
	{
	}
}
