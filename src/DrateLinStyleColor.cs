/*
 * Serializable named color entry: m_name labels the color held in m_col.
 */
using UnityEngine;

[System.Serializable]
public class DrateLinStyleColor
{
	//---------------
	public string m_name;
	
	public Color m_col;
}
