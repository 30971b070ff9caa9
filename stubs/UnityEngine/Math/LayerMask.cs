// Stands in for the Unity engine: LayerMask, a bit mask of layers, with Unity's built-in layer names.
namespace UnityEngine
{
	public struct LayerMask
	{
		private static readonly string[] s_BuiltinLayers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

		private int m_Mask;

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}

		/// <summary>The index of a built-in layer; -1 for any other name (no project layers are set up here).</summary>
		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < s_BuiltinLayers.Length; i++)
			{
				if (s_BuiltinLayers[i] != null && s_BuiltinLayers[i] == layerName)
				{
					return i;
				}
			}
			return -1;
		}
	}
}
