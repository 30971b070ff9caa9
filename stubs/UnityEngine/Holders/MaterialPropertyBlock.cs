// Stands in for the Unity engine: MaterialPropertyBlock, per-renderer property values; nothing is drawn, so none is kept.
namespace UnityEngine
{
	public class MaterialPropertyBlock
	{
		public void SetFloat(int nameID, float value) { }
		public void SetVector(int nameID, Vector4 value) { }
		public void SetColor(int nameID, Color value) { }
	}
}
