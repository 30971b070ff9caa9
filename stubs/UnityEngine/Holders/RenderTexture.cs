// Stands in for the Unity engine: RenderTexture, a render target of a given size; nothing is rendered into it.
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
		{
			this.width = width;
			this.height = height;
			name = string.Empty;
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
			: this(width, height, depth, format, RenderTextureReadWrite.Default)
		{
		}

		/// <summary>The target that reads and draws go to; null is the screen.</summary>
		public static RenderTexture active { get; set; }

		public int antiAliasing { get; set; } = 1;

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
		{
			return new RenderTexture(width, height, depthBuffer, format);
		}

		public static void ReleaseTemporary(RenderTexture temp) { }
		public void Release() { }
		public void DiscardContents() { }
	}
}
