// Stands in for the Unity engine: CanvasRenderer, a holder of what a UI element would draw (alpha, material).
namespace UnityEngine
{
	public class CanvasRenderer : Component
	{
		private float m_Alpha = 1f;
		private Material m_Material;
		private Texture m_Texture;

		public void SetAlpha(float alpha) { m_Alpha = alpha; }
		public float GetAlpha() { return m_Alpha; }

		public void SetMaterial(Material material, Texture texture)
		{
			m_Material = material;
			m_Texture = texture;
		}
	}
}
