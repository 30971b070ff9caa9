// Stands in for the Unity engine: UnityEngine.UI.RawImage, a holder of a texture and the part of it shown.
namespace UnityEngine.UI
{
	public class RawImage : MaskableGraphic
	{
		private Texture m_Texture;

		public Texture texture
		{
			get { return m_Texture; }
			set
			{
				m_Texture = value;
				SetAllDirty();
			}
		}

		public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		/// <summary>The texture, else the white one.</summary>
		public override Texture mainTexture
		{
			get { return m_Texture != null ? m_Texture : s_WhiteTexture; }
		}
	}
}
