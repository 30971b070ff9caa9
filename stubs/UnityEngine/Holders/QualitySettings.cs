// Stands in for the Unity engine: QualitySettings, the quality values kept as set.
namespace UnityEngine
{
	public static class QualitySettings
	{
		public static float shadowDistance { get; set; } = 150f;
		public static int masterTextureLimit { get; set; }
		public static int vSyncCount { get; set; } = 1;

		private static int s_Level;

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			s_Level = index;
		}
	}
}
