// Stands in for the Unity engine: Canvas, a holder of a UI root's draw settings.
namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public int sortingOrder { get; set; }
		public bool overrideSorting { get; set; }
		public AdditionalCanvasShaderChannels additionalShaderChannels { get; set; }
		public Camera worldCamera { get; set; }

		/// <summary>True when no parent holds a Canvas.</summary>
		public bool isRootCanvas
		{
			get
			{
				for (Transform p = transform.parent; p != null; p = p.parent)
				{
					if (p.GetComponent<Canvas>() != null)
					{
						return false;
					}
				}
				return true;
			}
		}
	}
}
