// Stands in for the Unity engine: UnityEngine.UI.Slider, a value kept within Unity's default range 0..1.
namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		private float m_Value;

		public virtual float value
		{
			get { return m_Value; }
			set { m_Value = Mathf.Clamp01(value); }
		}
	}
}
