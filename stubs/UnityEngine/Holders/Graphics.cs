// Stands in for the Unity engine: Graphics; nothing is drawn here.
namespace UnityEngine
{
	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }

		public static void SetRenderTarget(RenderTexture rt)
		{
			RenderTexture.active = rt;
		}

		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
	}
}
