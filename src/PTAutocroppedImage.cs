using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A Unity Image with some extra features for scaling and cropping, to approximate terms used in Photoshop.
/// Also takes advantage of uvRect and not CanvasScaler, because the latter has annoying raytrace pick order
/// issues between parent objects of different scale.
/// </summary>
///
[RequireComponent(typeof(RawImage))]
[ExecuteInEditMode] // Force us to run code when the editor is running, so we can use OnEnable and RefreshLayout
public class PTAutocroppedImage : MonoBehaviour
{
	public static bool s_editorUpdateContinually = false;

	void Update()
	{
		// Somebody asked for a delayed texture assign (see AssignTexture note, where it checks for a zero'd recttransform)
		if (m_assignTexPending)
		{
			AssignTexture(m_sourceTexture, AtlasModes.Full);

			// Out of retries?
			if (++m_assignTexCount >= c_maxAssignAttempts)
			{
				m_assignTexPending = false;
			}
		}
	}

	public enum AtlasModes
	{
		Full,
		TopHalf,
		BottomHalf,
		Disabled = Full,	// no atlas: the whole texture
	};

	public enum VerticalAlign
	{
		Center,
		Top,
		Bottom
	};

	public enum HorizontalAlign
	{
		Center
	};


	[SerializeField]
	VerticalAlign m_verticalAlign;

	[SerializeField]
	HorizontalAlign m_horizontalAlign;

	bool m_assignTexPending = false;
	int m_assignTexCount = 0;
	const int c_maxAssignAttempts = 5;

	private RawImage m_rawImage;
	private Texture2D m_sourceTexture;

	[SerializeField]
	bool m_autoRefreshOnEnable;

	public Material material
	{
		get { return m_rawImage != null ? m_rawImage.material : null; }
		set { if (m_rawImage != null) { m_rawImage.material = value; } } // do we want to pass the call to the target Graphic?
	}

	public Texture2D texture
	{
		get { return m_rawImage != null ? m_rawImage.texture as Texture2D : null; }
	}

	public void SetAlignment(VerticalAlign vertical)
	{
		m_verticalAlign = vertical;
	}

	/// <summary>
	/// The alignment is set first so the crop computed during the assign uses it.
	/// </summary>
	public void LoadAndAssignResource(string textureResourcePath, AtlasModes atlasMode, VerticalAlign verticalAlign)
	{
		SetAlignment(verticalAlign);
		LoadAndAssignResource(textureResourcePath, atlasMode);
	}

	public void LoadAndAssignResource(string textureResourcePath, AtlasModes atlasMode)
	{
		if (m_rawImage == null)
		{
			GrabRawImageComponent();
		}

		Texture2D tex = Resources.Load(textureResourcePath) as Texture2D;

		if (tex != null)
		{
			AssignTexture(tex, atlasMode);
		}
		else
		{
		}
	}

	public void AssignTexture(Texture2D texture, AtlasModes atlasMode = AtlasModes.Full)
	{
		if (m_rawImage == null)
		{
			GrabRawImageComponent();
		}

		m_assignTexPending = false;

		if (texture != null)
		{
			m_sourceTexture = texture;
			ApplyTexture(atlasMode);
		}
	}

	public void RemoveTexture(bool unloadResource = true)
	{
		if (m_rawImage == null)
			return;

		m_rawImage.texture = null;

		// This unloads the source texture asset itself, not just this image's reference to it.
		if (unloadResource)
			Resources.UnloadAsset(m_sourceTexture);

		m_sourceTexture = null;
	}

	public void RefreshLayout()
	{
		if (m_rawImage == null)
		{
			GrabRawImageComponent();
		}

		if (m_rawImage.texture != null)
		{
			AssignTexture(m_rawImage.texture as Texture2D, AtlasModes.Full);
		}
	}


#region MonoBehaviour

	void Start()
	{
		if (m_rawImage == null)
		{
			GrabRawImageComponent();
		}

		// This adopts a texture set on the RawImage in the inspector, only when none has been
		// assigned through AssignTexture.
		if (m_rawImage.texture != null && m_sourceTexture == null)
		{
			AssignTexture(m_rawImage.texture as Texture2D, AtlasModes.Full);
		}
	}
		
	void OnEnable()
	{
		if (m_autoRefreshOnEnable)
		{
			RefreshLayout();
		}
	}

#endregion MonoBehaviour

	private void GrabRawImageComponent()
	{
		m_rawImage = gameObject.GetComponent<RawImage>();
	}

	void ApplyTexture(AtlasModes atlasMode = AtlasModes.Full)
	{
		if (m_sourceTexture != null)
		{
			// Slice the UV vertical bounds according to migration
			float scale	= (atlasMode == AtlasModes.Full ? 1.0f : 0.5f);
			float ofs	= atlasMode == AtlasModes.Full ? 0 : (atlasMode == AtlasModes.BottomHalf ? 0 : 0.5f);

			string debugGoStr = DEBUG_GetGameObjectPath();

			// And we can't compare the texture until the UI has completed a layout pass. But once it has, we no
			// longer need to listen for OnRectTransformDimensionsChange. So we can simply retry it its zero on the next frame.
			if (m_rawImage.rectTransform.rect.width <= 0 || m_rawImage.rectTransform.rect.height <= 0)
			{
				Debug.LogWarning("Delaying texture assign by one frame (" + debugGoStr + ").");
				m_assignTexPending = true;
				return;				
			}

			// This is the aspect of the sampled slice. For example, a 1024x1024 texture in TopHalf
			// gives 1024 / 512 = 2.
			float imgAspectRatio	= (float)m_sourceTexture.width / (m_sourceTexture.height * scale);
			float rectAspectRatio	= m_rawImage.rectTransform.rect.width / m_rawImage.rectTransform.rect.height;

			// For now, allow us to turn off Autocrop for save image dimensions, useful for debugging.
			bool Debug_ForceOnFix = Input.GetKey(KeyCode.LeftShift);

			if (imgAspectRatio == rectAspectRatio || Debug_ForceOnFix == true)
			{
				// Same aspect ratio, we're done
				m_rawImage.uvRect = new Rect(0, ofs, 1, scale);
			}
			else if (imgAspectRatio > rectAspectRatio)
			{
				// Image is too wide, crop off sides
				float cropHorz = (imgAspectRatio - rectAspectRatio) / imgAspectRatio;

				switch (m_horizontalAlign)
				{
					case HorizontalAlign.Center:
					default:
					{
						m_rawImage.uvRect = new Rect(cropHorz / 2.0f, ofs, 1 - cropHorz, scale);
					}
					break;
				}
			}
			else
			{
				// Image is too tall, crop off top and/or bottom
				float cropVert = (rectAspectRatio - imgAspectRatio) / rectAspectRatio;
				float topOfs = 0;

				switch (m_verticalAlign)
				{
					// Bottom keeps the lowest part and Top offsets by the whole crop. With Full
					// and cropVert 0.5, Top starts at v 0.5 and Center at v 0.25.
					case VerticalAlign.Bottom:	topOfs = (ofs + scale * 0);		break;
					case VerticalAlign.Top:		topOfs = (ofs + scale * cropVert); break;
					default:					topOfs = (ofs + scale * cropVert * 0.5f); break;
				}

				m_rawImage.uvRect = new Rect(0, topOfs, 1, scale * (1 - cropVert));
			}

			m_rawImage.texture = m_sourceTexture;
		}
	}

	string DEBUG_GetGameObjectPath()
	{
        int ct = 5;
		Transform TG = this.transform;
		string path = TG.name;
		while (TG != null && (ct-- > 0))
		{
			path = TG.name + '/' + path;
			TG = TG.parent;
		}

		return path;
	}
}
