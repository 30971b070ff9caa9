/*
 * Builds one Catmull-Rom segment from v1 to v2 for t from 0 to 1. It uses one cubic per axis. The
 * uniform form takes half the neighbour difference as tangents. The centripetal form spaces the
 * parameter by the square root of point distance, then rescales the tangents to the unit range.
 */
using UnityEngine;

public struct PTCubicPolynomial
{
	// Coeffs
	float c0;
	float c1;
	float c2;
	float c3;

	public float Eval(float t)
	{
		float t2 = t * t;
		float t3 = t2 * t;

		return c0 + c1*t + c2*t2 + c3*t3;
	}

	public void InitCubicPoly(float x0, float x1, float t0, float t1)
	{
		c0 = x0;
		c1 = t0;
		// Hermite form: p(0) = x0, p(1) = x1, p'(0) = t0, p'(1) = t1. For example, c0 + c1 + c2 +
		// c3 adds up to x1.
		c2 = -3.0f * x0 + 3.0f * x1 - 2.0f * t0 - t1;
		c3 = 2.0f * x0 - 2.0f * x1 + t0 + t1;
	}
}

public class PTCatmullRomSpline
{
	PTCubicPolynomial m_px;
	PTCubicPolynomial m_py;
	PTCubicPolynomial m_pz;
	
	public Vector3 Eval(float fT)
	{
		return new Vector3(m_px.Eval(fT), m_py.Eval(fT), m_pz.Eval(fT));
	}
	
	public void InitCatmullRom(Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3)
	{
		m_px.InitCubicPoly(v1.x, v2.x, 0.5f*(v2.x-v0.x), 0.5f*(v3.x-v1.x));
		m_py.InitCubicPoly(v1.y, v2.y, 0.5f*(v2.y-v0.y), 0.5f*(v3.y-v1.y));
		m_pz.InitCubicPoly(v1.z, v2.z, 0.5f*(v2.z-v0.z), 0.5f*(v3.z-v1.z));
	}
	
	public void InitCentripetalCR(Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3)
	{
		// sqrMagnitude to the power 0.25 is the square root of the distance; a distance of 4 gives
		// 2.
		float dt0 = Mathf.Pow((v0 - v1).sqrMagnitude, 0.25f);
		float dt1 = Mathf.Pow((v1 - v2).sqrMagnitude, 0.25f);
		float dt2 = Mathf.Pow((v2 - v3).sqrMagnitude, 0.25f);
		
		// safety check for repeated points
		if (dt1 < 1e-4f)
			dt1 = 1.0f;
		
		// A zero interval would divide by zero in the tangent formula, so repeated points borrow
		// dt1.
		if (dt0 < 1e-4f)
			dt0 = dt1;
		
		if (dt2 < 1e-4f)
			dt2 = dt1;
		
		InitNonuniformCatmullRom(v0, v1, v2, v3, dt0, dt1, dt2);
	}
	
	void InitNonuniformCatmullRom(Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3, float dt0, float dt1, float dt2)
	{
		// compute tangents when parameterized in [t1,t2]
		Vector3 dv2 = (v1 - v0) / dt0 - (v2 - v0) / (dt0 + dt1) + (v2 - v1) / dt1;
		Vector3 dv3 = (v2 - v1) / dt1 - (v3 - v1) / (dt1 + dt2) + (v3 - v2) / dt2;
		// Tangents are per unit of the original parameter; multiplying by dt1 maps the segment's
		// length dt1 onto 0 to 1.
		dv2 *= dt1;
		dv3 *= dt1;
		
		m_px.InitCubicPoly(v1.x, v2.x, dv2.x, dv3.x);
		m_py.InitCubicPoly(v1.y, v2.y, dv2.y, dv3.y);
		m_pz.InitCubicPoly(v1.z, v2.z, dv2.z, dv3.z);
	}
}
