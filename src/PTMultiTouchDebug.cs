using UnityEngine;

public class PTMultiTouchDebug : MonoBehaviour
{
	public Material m_Material;

	private const float c_BoxSize = 100f;															// Width and height of touch symbol (position indicator).
	private const float c_CrossWidth = 10f;															// Line thickness for thin part of touch symbol.

	// -----------------------------------------------------------------------
	// Summary:
	//   On GUI display routine.
	//
	// Parameters:
	//   No parameters.
	//
	// Returns:
	//   No return value.
	void OnGUI()
	{
		PTTouchUtil.Update();																		// Retrieve the new touch data.
		
		int numTouches = PTTouchUtil.GetNumTouches();
		for (int i = 0; i < numTouches ; i++)
        {
			PTTouchUtil.Touch touch = PTTouchUtil.GetTouch(i);
			Color col = Color.grey;																// Default colour for anything unexpected.
			if (touch.iFingerID == 0)
				col = Color.red;																		// For primary finger.
			if (touch.iFingerID == 1)
				col = Color.green;																		// For secondary finger.
			if (touch.iFingerID == 2)
				col = Color.blue;																		// For tertiary finger.
			
			float fCrossWidth = c_CrossWidth;
			// On press or release the cross widens to a full square box to mark the event.
			if (touch.bPressed || touch.bReleased)
				fCrossWidth = c_BoxSize;

			// Two rectangles crossing at right angles draw a plus sign centred on the touch.
			DrawRect(touch.vScreenPos, c_BoxSize, fCrossWidth, col);
			DrawRect(touch.vScreenPos, fCrossWidth, c_BoxSize, col);
        }
    }
	
	
	// -----------------------------------------------------------------------
	// Summary:
	//   Draws a centered rectangle at the given position using the specified width/height.
	//
	// Parameters:
	//  	vPos: Position parameter in Vector3 type.
	//   	fW: Width stored as a floating point.
	//   	fH: Height stored as a floating point.
	//   	col: Colour to draw rectangle with.
	//
	// Returns:
	//   No return value.
	void DrawRect(Vector3 vPos, float fW, float fH, Color col)
    {
		float fHalfWidth = fW * 0.5f;
		float fHalfHeight = fH * 0.5f;
		
		// Touch positions count from the bottom of the screen and GUI space from the top, so y is
		// flipped.
		vPos.y = Screen.height - vPos.y;

		// A material pass must be set before immediate-mode GL drawing or nothing shows.
		m_Material.SetPass(0);
		GL.Color(col);
		GL.Begin(GL.QUADS);
		GL.Vertex3( vPos.x - fHalfWidth, vPos.y - fHalfHeight, 0.0f );
		GL.Vertex3( vPos.x + fHalfWidth, vPos.y - fHalfHeight, 0.0f );
		GL.Vertex3( vPos.x + fHalfWidth, vPos.y + fHalfHeight, 0.0f );
		GL.Vertex3( vPos.x - fHalfWidth, vPos.y + fHalfHeight, 0.0f );
		GL.End();
	}
}
