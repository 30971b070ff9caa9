/*
 * Serializable settings for one text style: a font set, a font name, a size, a character spacing
 * and a width adjustment for numbers.
 */
using System;
using UnityEngine;
using TMPro;

#region DrateLinStyleDef
[Serializable]
public class DrateLinStyleDef
{
	//------------
	public EPTFontSet m_fontSet;
	
	//------------
	public string m_fontName;
	
	//------------
	public float m_size;
	
	//------------
	public float m_charSpacing;
	
	//------------
	public float m_numberWidthAdjustment;
}
#endregion
