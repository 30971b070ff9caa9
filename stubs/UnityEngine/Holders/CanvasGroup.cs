// Stands in for the Unity engine: CanvasGroup, a holder of a UI branch's alpha and input flags.
namespace UnityEngine
{
	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
	}
}
