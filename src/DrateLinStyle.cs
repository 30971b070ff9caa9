/*
 * Holds a list of font-set style definitions and a list of named colors as an asset. SelectFontSet
 * records the requested font set and picks the matching definition, or the first one as a
 * fallback. It then loads that definition's TextMeshPro font from Resources by name, and the
 * getters expose the result. Colors are looked up by index, and the name list has an extra leading
 * entry.
 */
using UnityEngine;

public class DrateLinStyle : ScriptableObject
{
	[SerializeField] private DrateLinStyleDef[] m_styleDefs;
	[SerializeField] private DrateLinStyleColor[] m_styleColors;
	private TMPro.TextMeshProFont m_activeTMPFont;
	private EPTFontSet m_activeFontSet;
	private DrateLinStyleDef m_activeStyleDef;

	void Awake()
	{
		
	}

	public TMPro.TextMeshProFont GetActiveFont()
	{ 
		return m_activeTMPFont;
	}

	public TMPro.TextMeshProFont GetActiveFontSet()
	{ 
		return m_activeTMPFont;
	}

	public DrateLinStyleDef GetActiveStyleDef()
	{
		return m_activeStyleDef;
	}

	public void SelectFontSet(EPTFontSet fontSet)
	{		
		m_activeFontSet = fontSet;
		// This must run before the load below, because the load reads m_activeStyleDef; it stays
		// null only when m_styleDefs is empty.
		UpdateActiveStyleDef();

		if (m_activeStyleDef != null)
		{
			m_activeTMPFont = Resources.Load(m_activeStyleDef.m_fontName) as TMPro.TextMeshProFont;
		}
		else
		{
			MonoBehaviour.print("Unable to load font resource for font set: " + fontSet);
		}
	}

	public void UpdateActiveStyleDef()
	{
		m_activeStyleDef = null;
		// The first definition whose font set matches wins. For example, with defs for sets [A, B]
		// and active set C, nothing matches and def A is used.
		for (int idx=0; idx < m_styleDefs.Length; ++idx)
		{
			if (m_styleDefs[idx].m_fontSet == m_activeFontSet)
			{
				m_activeStyleDef = m_styleDefs[idx];
				return;
			}
		}

		if (m_styleDefs.Length > 0)
		{
			m_activeStyleDef = m_styleDefs[0];
		}
	}
	
	public Color GetStyleColor(int idx)
	{
		// Any index at or beyond the color count returns white instead of reading past the array.
		if (idx < m_styleColors.Length)
		{
			return m_styleColors[idx].m_col;
		}
		else
		{
			return Color.white;
		}
	}

	public string[] GetStyleColorNames()
	{
		// Slot 0 is reserved for "<Ignore>", so color i sits at name i+1; two colors give three
		// names.
		string[] colorNames = new string[m_styleColors.Length + 1];
		colorNames[0] = "<Ignore>";
		for (int idx=0; idx < m_styleColors.Length; ++idx)
		{
			colorNames[idx + 1] = m_styleColors[idx].m_name;
		}
		return colorNames;
	}
}
