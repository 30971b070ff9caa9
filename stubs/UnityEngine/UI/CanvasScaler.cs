// Stands in for the Unity engine: UnityEngine.UI.CanvasScaler, a holder of the canvas's reference resolution.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class CanvasScaler : UIBehaviour
	{
		public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
	}
}
