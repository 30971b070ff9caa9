// Stands in for the Unity engine: UnityEngine.UI.MaskableGraphic, a Graphic that masks could clip (none do here).
namespace UnityEngine.UI
{
	public abstract class MaskableGraphic : Graphic, IMaterialModifier
	{
		/// <summary>With no mask the material is drawn as it is.</summary>
		public virtual Material GetModifiedMaterial(Material baseMaterial)
		{
			return baseMaterial;
		}
	}
}
