// Stands in for the Unity engine: Texture2D, an image of a given size; no pixels are kept.
namespace UnityEngine
{
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
			: this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			this.width = width;
			this.height = height;
			name = string.Empty;
		}

		public void Apply() { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
		public void SetPixels(Color[] colors) { }

		/// <summary>Nothing is decoded here: true when there were bytes to read; the size stays.</summary>
		public bool LoadImage(byte[] data)
		{
			return data != null && data.Length > 0;
		}

		/// <summary>No pixels are kept, so the encoded image is empty.</summary>
		public byte[] EncodeToJPG(int quality)
		{
			return new byte[0];
		}
	}
}
