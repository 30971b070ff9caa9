// Stands in for the Unity engine: UnityEngine.UI.IMaterialModifier.
namespace UnityEngine.UI
{
	public interface IMaterialModifier
	{
		Material GetModifiedMaterial(Material baseMaterial);
	}
}
