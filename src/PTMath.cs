using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class PTMath  
{

		/// <summary>
		/// Returns center in xyz and radius in w; an empty list gives a zero sphere at the origin.
		/// </summary>
		public static Vector4 ComputeBoundingSphere(IList<Vector3> points)
		{
			if(points.Count == 0)
				return Vector4.zero;
			
			Vector3 center = points[0];
			Vector3 v;
			Vector3 d;
			float mag;
			
			// Starts tiny rather than zero because the growth step divides by radius.
			float radius = 0.0001f;
			
			//Naive
			for(int k = 0; k < 2; k++)
			{
				for(int j = 0; j < points.Count; j++)
				{
					v = points[j];
					d = v - center;
					mag = d.magnitude;
					if(mag > radius) 
					{
						// q > 1 here, so the new radius 0.5*(q+1/q)*r always exceeds the old one;
						// e.g. q=2 gives 1.25r.
						float q = mag / radius;
						float q2 = q * q;
						radius = 0.5f * (q + 1 / q) * radius;
						center = 0.5f * ((1 + 1 / q2) * center + (1 - 1 / q2) * v);
					}
				}
			}
			
			//Fitting
			for(int j = 0; j < points.Count; j++)
			{
				v = points[j];
				d = v - center;
				mag = d.magnitude;
				if(mag > radius) 
				{
					// The sphere grows just enough to reach this point: new radius is the mean of
					// old radius and distance, and the center slides toward the point by the
					// difference.
					radius = (radius + mag) / 2;
					center += (mag - radius) / mag * d;
				}
			}
			
			var result = new Vector4(center.x, center.y, center.z, radius);
			
			return result;
		}

	
	//returns signed angle from vA to vB
	public static float XZAngleBetweenVectors(Vector3 vA, Vector3 vB) {
		// Atan2 gives -180..180, so the raw difference spans -360..360; one wrap of 360 brings it
		// back into -180..180.
		float angleA = Mathf.Atan2(vA.z, vA.x) * Mathf.Rad2Deg; 
		float angleB = Mathf.Atan2(vB.z, vB.x) * Mathf.Rad2Deg; 
		float angle = angleB - angleA;
		if(angle > 180f) 
		{
			angle = angle - 360f;
		}
		if(angle < -180f)
		{
			angle = angle + 360f;
		}
		return angle;
	}
	
	//returns signed angle from vA to vB
	public static float ZYAngleBetweenVectors(Vector3 vA, Vector3 vB) {
		float angleA = Mathf.Atan2(vA.y, vA.z) * Mathf.Rad2Deg; 
		float angleB = Mathf.Atan2(vB.y, vB.z) * Mathf.Rad2Deg; 
		float angle = angleB - angleA;
		if(angle > 180f) 
		{
			angle = angle - 360f;
		}
		if(angle < -180f)
		{
			angle = angle + 360f;
		}
		return angle;
	}

	public static float LerpUnclamped(float from, float to, float value) 
	{
		return (1.0f - value) * from + value * to;
	}

	public static float UnLerp (float min, float max, float cur) 
	{
		// Divides by zero when min equals max.
		return (cur - min) / (max - min);
	}

	public static float EaseIn (float fIn) 
	{
		float f = Mathf.Clamp(fIn, 0f, 1f);
		return Mathf.Sin(f * 0.5f * Mathf.PI);
	}

	public static float BounceIn (float fIn) {
		
		float fRamp  = Mathf.Clamp(fIn, 0f, 1f);
		// Past pi/2 the sine falls again, so the curve overshoots 1 before ending at exactly 1
		// when fIn is 1.
		float fSinScalar = 2.042035f;
		float fNormalizer = Mathf.Sin(fSinScalar);
		float fScaleFactor = (Mathf.Sin(fRamp * fSinScalar) / fNormalizer);
		return fScaleFactor;
	}
	
	//function that does ease in and ease out so the derivative is 0 at domain endpoints
	//for a linear *output* range we should pass in a normalized value 
	//for a linear *input* range we should pass in a value that has been eased in
	public static float SinStep(float fT) {
		float phase = Mathf.PI * fT;
		// Equals (1 - cos(pi*t))/2: 0 at t=0, 0.5 at t=0.5, 1 at t=1; input is not clamped.
		return (Mathf.Cos( phase - Mathf.PI) + 1f) * 0.5f;
	}
	
	//assumes the vertFOV are in degrees and fAspect is width/height as a ratio
	public static float HorizFOVfromVertFOV(float fVerticalFOV, float fAspect) {
		// Despite the name this is the full vertical FOV in radians; it is halved in the next
		// line.
		float halfVerticalFOV = fVerticalFOV * Mathf.Deg2Rad;
		float halfHorizFOV = 2f * Mathf.Atan(Mathf.Tan(halfVerticalFOV/2f) * fAspect);
		float horizFOV = Mathf.Rad2Deg * halfHorizFOV;
		return horizFOV;
	}
	
	//this function accepts a float value from 0-... and rounds it to a 
	//"nicer number" for default show purposes
	public static int RoundToNiceFriendlyInt(float count) {
		
		int roundedCount = 0;
		// Step grows with magnitude, e.g. 37 -> 38 (step 2), 123 -> 125 (step 5), 3120 -> 3100
		// (step 50).
		if(count < 10f)
			roundedCount = Mathf.RoundToInt(count);
		else if(count < 50f)
			roundedCount = Mathf.RoundToInt(count / 2f) * 2;
		else if(count < 200f)
			roundedCount = Mathf.RoundToInt(count / 5f) * 5;
		else if(count < 250f)
			roundedCount = Mathf.RoundToInt(count / 10f) * 10;
		else if(count < 5000f)
			roundedCount = Mathf.RoundToInt(count / 50f) * 50;
		else  
			roundedCount = Mathf.RoundToInt(count / 250f) * 250;
		
		return roundedCount;
	}

}
