// Stands in for the Unity engine: UnityEngine.UI.GridLayoutGroup, a holder of a grid's cell size and spacing.
namespace UnityEngine.UI
{
	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
		public Vector2 spacing { get; set; }
	}
}
