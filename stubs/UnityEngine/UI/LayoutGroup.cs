// Stands in for the Unity engine: UnityEngine.UI.LayoutGroup, the base of the layout holders; nothing is laid out here.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class LayoutGroup : UIBehaviour
	{
	}
}
