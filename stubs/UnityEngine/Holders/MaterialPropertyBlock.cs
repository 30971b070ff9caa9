// Stands in for the Unity engine: MaterialPropertyBlock, per-renderer property values kept by property id.
using System.Collections.Generic;

namespace UnityEngine
{
	public class MaterialPropertyBlock
	{
		private readonly Dictionary<int, object> m_Values = new Dictionary<int, object>();

		public void SetFloat(int nameID, float value) { m_Values[nameID] = value; }
		public void SetVector(int nameID, Vector4 value) { m_Values[nameID] = value; }
		public void SetColor(int nameID, Color value) { m_Values[nameID] = value; }
	}
}
