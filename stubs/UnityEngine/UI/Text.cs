// Stands in for the Unity engine: UnityEngine.UI.Text, a holder of a label's text.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		private string m_Text = string.Empty;

		public virtual string text
		{
			get { return m_Text; }
			set
			{
				m_Text = value ?? string.Empty;
				SetVerticesDirty();
			}
		}
	}
}
