// Stands in for the Unity engine: CanvasRenderer, what draws a UI element; nothing is drawn, so its alpha and material change nothing.
namespace UnityEngine
{
	public class CanvasRenderer : Component
	{
		public void SetAlpha(float alpha) { }
		public void SetMaterial(Material material, Texture texture) { }
	}
}
