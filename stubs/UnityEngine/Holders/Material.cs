// Stands in for the Unity engine: Material, a holder of a shader and the property values set on it.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps values set by name in four tables, one per kind, with the id overloads mapping ids to
	/// names through Shader; the copy constructor and CopyPropertiesFromMaterial duplicate those
	/// tables.
	/// </summary>
	public class Material : Object
	{
		private Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		private Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		private Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
		private Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

		public Material(Shader shader)
		{
			this.shader = shader;
			name = string.Empty;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			mainTextureOffset = source.mainTextureOffset;
			CopyPropertiesFromMaterial(source);
		}

		public Shader shader { get; set; }

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Vector2 mainTextureOffset { get; set; }

		/// <summary>
		/// True only for a name already set here, unlike Unity, which checks the shader's
		/// properties.
		/// </summary>
		public bool HasProperty(string propertyName)
		{
			return m_Floats.ContainsKey(propertyName) || m_Colors.ContainsKey(propertyName) || m_Vectors.ContainsKey(propertyName) || m_Textures.ContainsKey(propertyName);
		}

		public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }
		public void SetFloat(int nameID, float value) { SetFloat(Shader.NameOfID(nameID), value); }
		public void SetColor(string propertyName, Color value) { m_Colors[propertyName] = value; }
		public void SetColor(int nameID, Color value) { SetColor(Shader.NameOfID(nameID), value); }
		public Color GetColor(string propertyName) { return m_Colors.TryGetValue(propertyName, out Color v) ? v : new Color(0f, 0f, 0f, 0f); }
		public void SetVector(string propertyName, Vector4 value) { m_Vectors[propertyName] = value; }
		public void SetVector(int nameID, Vector4 value) { SetVector(Shader.NameOfID(nameID), value); }
		public void SetTexture(string propertyName, Texture value) { m_Textures[propertyName] = value; }
		public void SetTexture(int nameID, Texture value) { SetTexture(Shader.NameOfID(nameID), value); }

		/// <summary>Texture scales and shader keywords change only how it would be drawn: nothing is kept.</summary>
		public void SetTextureScale(string propertyName, Vector2 scale) { }
		public void EnableKeyword(string keyword) { }
		public void DisableKeyword(string keyword) { }

		public void CopyPropertiesFromMaterial(Material mat)
		{
			m_Floats = new Dictionary<string, float>(mat.m_Floats);
			m_Colors = new Dictionary<string, Color>(mat.m_Colors);
			m_Vectors = new Dictionary<string, Vector4>(mat.m_Vectors);
			m_Textures = new Dictionary<string, Texture>(mat.m_Textures);
		}

		/// <summary>Nothing is drawn here; the pass counts as set.</summary>
		public bool SetPass(int pass) { return true; }
	}
}
