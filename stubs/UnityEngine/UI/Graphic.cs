// Stands in for the Unity engine: UnityEngine.UI.Graphic, a drawn UI element's colour and material; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	[RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		private static Material s_DefaultUI;

		/// <summary>The plain white texture drawn when there is no other.</summary>
		protected static Texture2D s_WhiteTexture = new Texture2D(4, 4) { name = "UnityWhite" };

		private Material m_Material;
		private Color m_Color = Color.white;

		public virtual Color color
		{
			get { return m_Color; }
			set
			{
				m_Color = value;
				SetVerticesDirty();
			}
		}

		/// <summary>The set material, else the default UI material.</summary>
		public virtual Material material
		{
			get
			{
				if (m_Material != null)
				{
					return m_Material;
				}
				if (s_DefaultUI == null)
				{
					s_DefaultUI = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
				}
				return s_DefaultUI;
			}
			set
			{
				m_Material = value;
				SetMaterialDirty();
			}
		}

		public virtual Texture mainTexture
		{
			get { return s_WhiteTexture; }
		}

		public RectTransform rectTransform
		{
			get { return GetComponent<RectTransform>(); }
		}

		public virtual void SetAllDirty()
		{
			SetVerticesDirty();
			SetMaterialDirty();
		}

		public virtual void SetVerticesDirty() { }
		public virtual void SetMaterialDirty() { }

		/// <summary>Builds the element's mesh; the stand-in draws nothing, so it is never asked to.</summary>
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
		}

		/// <summary>Fades what the CanvasRenderer draws: nothing is drawn here.</summary>
		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }
	}
}
