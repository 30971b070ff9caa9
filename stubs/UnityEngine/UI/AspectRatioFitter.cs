// Stands in for the Unity engine: UnityEngine.UI.AspectRatioFitter, a holder of the wanted aspect ratio.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class AspectRatioFitter : UIBehaviour
	{
		public float aspectRatio { get; set; } = 1f;
	}
}
