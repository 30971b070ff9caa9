// Stands in for the Unity engine's TextMesh Pro: TMPro.TMP_Text, a text element's text and settings; no text mesh is built.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
	{
		protected bool m_enableAutoSizing;

		private string m_Text = string.Empty;

		public virtual string text
		{
			get
			{
				return m_Text;
			}
			set
			{
				m_Text = value ?? string.Empty;
				havePropertiesChanged = true;
			}
		}

		public TextMeshProFont font { get; set; }
		public float fontSize { get; set; } = 36f;
		public float fontSizeMax { get; set; } = 72f;
		public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.Left;
		public float characterSpacing { get; set; }
		public float charWidthAdjForNumbers { get; set; }
		public int maxVisibleCharacters { get; set; } = 99999;
		public bool havePropertiesChanged { get; set; }
		public bool hasFontAssetChanged { get; set; }
		public Material fontBaseMaterial { get; set; }

		/// <summary>The space kept free inside the text's rectangle: left, top, right, bottom.</summary>
		public Vector4 margin { get; set; }

		/// <summary>The extent of the built text: empty, as no mesh is built here.</summary>
		public Bounds bounds { get; private set; }

		/// <summary>Takes in the changes at once (there is no mesh to build).</summary>
		public void ForceMeshUpdate()
		{
			havePropertiesChanged = false;
			hasFontAssetChanged = false;
		}
	}
}
