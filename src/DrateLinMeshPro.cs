using UnityEngine;
using TMPro;
using UnityEngine.Events;

/// <summary>
/// A subclass of TextMeshProUGUI that has some special handling for styles.
/// </summary>
[ExecuteInEditMode]
[DisallowMultipleComponent]
[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(CanvasRenderer))]
[AddComponentMenu("UI/DrateLinMeshPro Text", 12)]
public class DrateLinMeshPro : TextMeshProUGUI 
{ 
	//----------------------------
	[SerializeField]
	protected DrateLinStyle m_textStyle;
	private DrateLinStyleDef m_currentStyleDef;

	// sizing
	[SerializeField]
	protected bool m_useStyleSize = true; // true -> use style size, false -> use prefab size

	[SerializeField]
	protected int m_styleColorIdx = -1; // allows overriding color with a style color from active style
		
	//----------------------------
	public DrateLinStyle textStyle
	{
		get { return m_textStyle; }
		set
		{ 
			// Setters reapply with force, so font, spacing, size and color are rewritten even if
			// the active def is unchanged.
			if(m_textStyle != value)
			{
				m_textStyle = value;
				ApplyStyle( true );
				havePropertiesChanged = true;
			}
		}
	}
	
	//----------------------------
	public bool useStyleScale
	{
		get { return m_useStyleSize; }
		set
		{
			if(m_useStyleSize != value)
			{
				m_useStyleSize = value;
				ApplyStyle( true );
				
				havePropertiesChanged = true;
			}
		}
	}
	
	//----------------------------
	public int styleColorIndex
	{
		get { return m_styleColorIdx; }
		set
		{ 
			if(m_styleColorIdx != value)
			{
				m_styleColorIdx = value;
				ApplyStyle( true );
				
				havePropertiesChanged = true;
			}
		}
	}
	
	//----------------------------
	public void ApplyStyle(bool force = false)
	{
		if(m_textStyle == null)
		{
			return;
		}
		
		// The active def can change without a setter call, so an unforced call compares it with
		// the last one applied.
		DrateLinStyleDef styleDef = m_textStyle.GetActiveStyleDef();
		
		if(force == true || styleDef != m_currentStyleDef)
		{
			// A null def applies nothing but is still recorded, so a later non-null def counts as
			// a change.
			if(styleDef != null)
			{
				//------------------------
				// need to change font? 
				//------------------------
				if(font != m_textStyle.GetActiveFont() || force == true)
				{
					font = m_textStyle.GetActiveFont();
					
					hasFontAssetChanged = true;
				}
				
				// The font's material is set both as the base material and on the CanvasRenderer.
				if(font != null)
				{
					// apply material if font was changed
					fontBaseMaterial = font.material; //need to update fontSharedMaterial
					
					GetComponent<CanvasRenderer>().SetMaterial(font.material, null);
				}

				//------------------------
				// set character spacing 
				//------------------------
				characterSpacing = styleDef.m_charSpacing;

				charWidthAdjForNumbers = styleDef.m_numberWidthAdjustment;
				
				//------------------------
				// set font size 
				//------------------------
				if(styleDef.m_size != 0 && m_useStyleSize == true)
				{
					if(m_enableAutoSizing == true)
					{
						fontSizeMax = styleDef.m_size;
					}
					else
					{
						fontSize = styleDef.m_size;
					}
				}

				//------------------------
				// set color 
				//------------------------
				if(m_styleColorIdx >= 0)
				{
					color = m_textStyle.GetStyleColor(m_styleColorIdx); 
				}
								
				// force change
				havePropertiesChanged = true;
			}
			
			m_currentStyleDef = styleDef;
		}
	}
		
	//----------------------------
	protected override void Awake()
	{
		// The style is applied before base Awake so TextMeshPro starts with the styled font and
		// size.
		ApplyStyle();
		base.Awake();
	}

	//----------------------------
	/// <summary>
	/// Leaves room for an image of width x height at the top left, e.g. a portrait; (0, 0) clears
	/// it. TMP has no indent that ends at a height, so the left margin holds for the whole text.
	/// </summary>
	public void SetIndentUntil(float width, float height)
	{
		margin = new Vector4(height > 0f ? width : 0f, margin.y, margin.z, margin.w);
	}

	//----------------------------
	/// <summary>
	/// True when the font has no glyph for some character of text, so the caller shows a dynamic
	/// font instead. With no font there is nothing to check against.
	/// </summary>
	public bool CheckForMissingCharacters(string text)
	{
		if(font == null || text == null)
		{
			return false;
		}

		for(int i = 0; i < text.Length; i++)
		{
			if(!font.characterDictionary.ContainsKey(text[i]))
			{
				return true;
			}
		}
		return false;
	}
	//----------------------------
}
