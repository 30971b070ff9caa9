// Stands in for the Unity engine: StaticBatchingUtility; there is no draw batching here.
namespace UnityEngine
{
	public static class StaticBatchingUtility
	{
		public static void Combine(GameObject staticBatchRoot) { }
	}
}
