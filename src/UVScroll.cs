/*
 * Each frame, moves the U and V offsets on by speed times frame time and wraps each into the range
 * -1 to 1 by adding or subtracting one. It then writes both offsets to the main texture offset of
 * every listed renderer's material.
 */
using UnityEngine;

public class UVScroll : MonoBehaviour {
	
	public Renderer[] m_Renderers;
	public float m_USpeed = 0.25f;
	public float m_VSpeed;

	private float u_scroll, v_scroll;
	
	// Update is called once per frame
	void Update () {
		u_scroll += Time.deltaTime * m_USpeed;
		if (u_scroll > 1.0f)
			u_scroll--;
		if (u_scroll < -1.0f)
			u_scroll++;
			
		v_scroll += Time.deltaTime * m_VSpeed;
		if (v_scroll > 1.0f)
			v_scroll--;
		if (v_scroll < -1.0f)
			v_scroll++;
			
		
		for ( int i = 0; i < m_Renderers.Length; ++i)
		{
			Vector2 v = m_Renderers[i].material.mainTextureOffset;
			v.x = u_scroll;
			v.y = v_scroll;
			m_Renderers[i].material.mainTextureOffset = v;
		}
	}
}
