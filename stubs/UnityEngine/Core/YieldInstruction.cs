// Stands in for the Unity engine: UnityEngine.YieldInstruction, the base of the things a coroutine waits on.
namespace UnityEngine
{
	public class YieldInstruction
	{
	}
}
