// Stands in for the Unity engine: UnityEngine.UI.HorizontalOrVerticalLayoutGroup, a holder of a row's or column's spacing.
namespace UnityEngine.UI
{
	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing { get; set; }
	}
}
