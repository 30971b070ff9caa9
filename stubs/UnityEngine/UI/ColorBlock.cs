// Stands in for the Unity engine: UnityEngine.UI.ColorBlock, the tints of a Selectable's states.
namespace UnityEngine.UI
{
	public struct ColorBlock
	{
		public Color normalColor { get; set; }
	}
}
