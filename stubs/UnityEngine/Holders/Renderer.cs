// Stands in for the Unity engine: Renderer, the holder of what would be drawn (materials and draw settings); nothing is drawn.
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material[] m_SharedMaterials = new Material[0];
		private bool[] m_Instanced = new bool[0];

		public bool enabled { get; set; } = true;
		public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
		public bool receiveShadows { get; set; } = true;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public Transform probeAnchor { get; set; }
		public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
		public int lightmapIndex { get; set; } = -1;

		/// <summary>There is no culling here: an enabled renderer on an active object counts as seen.</summary>
		public bool isVisible
		{
			get { return enabled && gameObject != null && gameObject.activeInHierarchy; }
		}

		public Material sharedMaterial
		{
			get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
			set
			{
				if (m_SharedMaterials.Length == 0)
				{
					sharedMaterials = new Material[] { value };
				}
				else
				{
					m_SharedMaterials[0] = value;
					m_Instanced[0] = false;
				}
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_SharedMaterials.Clone(); }
			set
			{
				m_SharedMaterials = value != null ? (Material[])value.Clone() : new Material[0];
				m_Instanced = new bool[m_SharedMaterials.Length];
			}
		}

		/// <summary>This renderer's own copy of the first material, made the first time it is read.</summary>
		public Material material
		{
			get
			{
				if (m_SharedMaterials.Length == 0)
				{
					return null;
				}
				Instance(0);
				return m_SharedMaterials[0];
			}
			set
			{
				sharedMaterial = value;
				if (m_Instanced.Length > 0)
				{
					m_Instanced[0] = true;
				}
			}
		}

		/// <summary>This renderer's own copies of all its materials.</summary>
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_SharedMaterials.Length; i++)
				{
					Instance(i);
				}
				return (Material[])m_SharedMaterials.Clone();
			}
			set
			{
				sharedMaterials = value;
				for (int i = 0; i < m_Instanced.Length; i++)
				{
					m_Instanced[i] = true;
				}
			}
		}

		private void Instance(int index)
		{
			if (!m_Instanced[index] && m_SharedMaterials[index] != null)
			{
				Material copy = new Material(m_SharedMaterials[index]);
				copy.name = m_SharedMaterials[index].name + " (Instance)";
				m_SharedMaterials[index] = copy;
			}
			m_Instanced[index] = true;
		}

		/// <summary>Per-renderer values change only how it would be drawn: nothing is kept.</summary>
		public void SetPropertyBlock(MaterialPropertyBlock properties) { }
	}
}
