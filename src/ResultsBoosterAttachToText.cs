/*
 * Keeps this RectTransform's anchored x equal to the full width of the parent text's bounds, so
 * the element sits just past the text, in edit mode as well as in play.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ResultsBoosterAttachToText : MonoBehaviour {
	DrateLinMeshPro m_attachText;

	void Update () 
	{
		// In the editor the parent is looked up again every frame, so re-parenting is picked up;
		// in play mode the lookup is kept once it is found.
		if( m_attachText == null || Application.isPlaying == false )
			m_attachText = transform.parent.GetComponent<DrateLinMeshPro>() ;
			
		if( m_attachText != null )
		{
            float fOffset = m_attachText.bounds.extents.x * 2.0f;
            RectTransform rt = GetComponent<RectTransform>();
            Vector2 vPos = rt.anchoredPosition;
            vPos.x = fOffset;
            rt.anchoredPosition = vPos;                     
		}
	}
}
