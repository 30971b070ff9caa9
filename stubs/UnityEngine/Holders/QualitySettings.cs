// Stands in for the Unity engine: QualitySettings, the quality values kept as set.
namespace UnityEngine
{
	public static class QualitySettings
	{
		public static float shadowDistance { get; set; } = 150f;
		public static int masterTextureLimit { get; set; }
		public static int vSyncCount { get; set; } = 1;

		/// <summary>The level changes only how things would be drawn: nothing is kept.</summary>
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }
	}
}
