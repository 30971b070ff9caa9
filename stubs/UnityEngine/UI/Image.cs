// Stands in for the Unity engine: UnityEngine.UI.Image, a holder of the sprite and how it fills.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		public enum Type
		{
			Simple = 0,
			Sliced = 1
		}

		private Sprite m_Sprite;
		private float m_FillAmount = 1f;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set
			{
				m_Sprite = value;
				SetAllDirty();
			}
		}

		public Type type { get; set; }

		/// <summary>How much of a filled image shows, kept in 0..1.</summary>
		public float fillAmount
		{
			get { return m_FillAmount; }
			set
			{
				m_FillAmount = Mathf.Clamp01(value);
				SetVerticesDirty();
			}
		}
	}
}
