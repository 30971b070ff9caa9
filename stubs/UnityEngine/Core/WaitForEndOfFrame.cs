// Stands in for the Unity engine: UnityEngine.WaitForEndOfFrame, a coroutine wait until after LateUpdate.
namespace UnityEngine
{
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}
}
