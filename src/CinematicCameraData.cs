/*
 * Defines a cinematic camera path as a circular arc in the object's local XZ plane, and draws it
 * as editor gizmos.
 */
using UnityEngine;

public class CinematicCameraData : MonoBehaviour
{
	public enum ETarget
	{
		Player,
		Action,
		Fixed
	}

	public ETarget TargetType;

	public float FOV = 60f;
	public float Duration = 5f;
	public float PathRadius = 20f;
	public float PathLength = 10f;

	public Vector3 TargetPos = Vector3.zero;
	
	public Vector3 SampleAtPoint (float fT)
	{
		float fCircumference = Mathf.PI * PathRadius * 2f;
		float fArcRatio = PathLength / fCircumference;
		float fArcStart = fArcRatio * 2f * Mathf.PI;
		
		// fArcStart reduces to PathLength/PathRadius radians and the angle is centred on zero.
		// With the defaults 10 and 20, fT from 0 to 1 sweeps −0.25 to 0.25 rad and passes the
		// local origin at fT = 0.5.
		float fCurrentStep = (fArcStart * fT) - (fArcStart * 0.5f);
		Vector3 vCurrentPos;
		vCurrentPos.x = -Mathf.Sin(fCurrentStep) * PathRadius;
		vCurrentPos.y = 0f;
		vCurrentPos.z = PathRadius - (Mathf.Cos(fCurrentStep) * PathRadius);
		
		return transform.TransformPoint(vCurrentPos);
	}
	
	public void OnDrawGizmos()
	{
		Gizmos.color = Color.magenta;
		
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.DrawCube(Vector3.zero, new Vector3(1f, 0.5f, 0.5f));
		Gizmos.matrix = Matrix4x4.identity;
		
		
		Vector3 vLast = Vector3.zero;
		for (int i = 0; i <= 32; i++)
		{
			Vector3 vCurrentPos = SampleAtPoint(i / 32f);

			
			if (i > 0)
				Gizmos.DrawLine (vLast, vCurrentPos);
			
			vLast = vCurrentPos;
		}
		
		float fArrowheadSize = 2f;
		
		Vector3 v0 = SampleAtPoint(1f);
		// Steps back twice the arrowhead size along the arc from the end, then offsets up and down
		// to draw the two barbs.
		Vector3 v1 = SampleAtPoint(1f - ((fArrowheadSize * 2f) / Mathf.Abs(PathLength)));
		v1 += transform.up * fArrowheadSize;
		Gizmos.DrawLine(v0, v1);
		v1 -= transform.up * (fArrowheadSize * 2f);
		Gizmos.DrawLine (v0, v1);
	}
}
