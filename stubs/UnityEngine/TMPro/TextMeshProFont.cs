// Stands in for the Unity engine's TextMesh Pro: TMPro.TextMeshProFont, a font asset's material and characters.
using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
	public class TextMeshProFont : ScriptableObject
	{
		/// <summary>The material the font is drawn with.</summary>
		public Material material;

		/// <summary>The font's characters: character code to glyph id.</summary>
		public Dictionary<int, int> characterDictionary { get; } = new Dictionary<int, int>();
	}
}
