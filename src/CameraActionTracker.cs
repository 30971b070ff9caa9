/*
 * Tracks a smoothed vertical cylinder (centre, radius, half height) around the hostile objects and
 * the player for the camera to frame. Each Process call builds a raw bounding circle from current
 * positions, eases the stored bounds toward it, then blends toward a small circle above the player
 * while heights are flat or the player moves quickly. GetTarget, GetRadius and GetHalfHeight read
 * the result; Reset makes the next Process snap instead of easing.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraActionTracker
{
	// Init
	public CameraActionTracker()
	{

	}

	// ----------------------------------------------------------------
	// Public methods
	// ----------------------------------------------------------------
	public void Process(float fTimeStep)
	{
		m_Points.Clear();
		m_Points.Clear();
		AttackableObjectManager.GetHostileObjectPositions(m_Points, out m_fYMin, out m_fYMax);

		// True only when the reported heights span a positive range; it selects slower easing and
		// lets the blend toward the player circle fall.
		bool bObjectBreath = m_fYMax > m_fYMin;

		Vector3 vPlayerPos = Vector3.zero;
		if (m_bIncludePlayer)
		{
			vPlayerPos = Game.GetInstance().GetPlayer().GetPosition();
		}
		else
		{
			// Without the player, the camera manager's look-towards position is framed in its
			// place.
			vPlayerPos = Game.GetInstance().GetCameraManager().GetLookTowardsPos();
		}
		m_Points.Add(vPlayerPos);

		if (vPlayerPos.y > m_fYMax)
		{
			m_fYMax = vPlayerPos.y;
		}
		if (vPlayerPos.y < m_fYMin)
		{
			m_fYMin = vPlayerPos.y;
		}

		DrawCircle(vPlayerPos, 1f);
		DrawCircle(vPlayerPos, 0.7f);

		// Player target: centred 8 units above the player with radius 2, the end point of the
		// blend.
		Vector4 vPCBounds = new Vector4(vPlayerPos.x, vPlayerPos.y + 8f, vPlayerPos.z, 2f);

		Vector4 vObjectBounds = ComputeBoundingCircle(m_Points);

		vObjectBounds.y = 0.5f * (m_fYMax + m_fYMin);
		float fObjectHalfHeight = 0.5f * (m_fYMax - m_fYMin);

		// Radius is floored at 4 so a single point or tight group still gets a usable frame.
		if (vObjectBounds.w < 4f)
		{
			vObjectBounds.w = 4f;
		}

		if (m_bInitialised)
		{
			// At 60 frames per second this factor is about 0.008 with a height spread and 0.033
			// without.
			float fCamLerp = Time.deltaTime * (bObjectBreath ? 0.5f : 2f);

			m_vBounds = Vector4.Lerp(m_vBounds, vObjectBounds, fCamLerp);
			m_fHalfHeight = Mathf.Lerp(m_fHalfHeight, fObjectHalfHeight, fCamLerp);
		}
		else
		{
			m_vBounds = vObjectBounds;
			m_fHalfHeight = fObjectHalfHeight;
			m_bInitialised = true;
		}
		if (!bObjectBreath || Game.GetInstance().GetPlayer().IsMovingQuickly())
		{
			// The blend rises at 0.667 per second (about 1.5 seconds from 0 to 1) and falls at
			// 0.333 per second (3 seconds); it starts at 1, so framing begins on the player
			// circle.
			m_fBlendToSpline = Mathf.Min(1f, m_fBlendToSpline + fTimeStep * 0.667f);
		}
		else
		{
			m_fBlendToSpline = Mathf.Max(0f, m_fBlendToSpline - fTimeStep * 0.333f);
		}
		if (m_fBlendToSpline > 0f)
		{
			m_vCurrentBounds = Vector4.Lerp(m_vBounds, vPCBounds, Mathf.SmoothStep(0f, 1f, m_fBlendToSpline));
		}
		else
		{
			m_vCurrentBounds = m_vBounds;
		}
		DrawCircle(new Vector3(m_vCurrentBounds.x, m_vCurrentBounds.y + m_fHalfHeight, m_vCurrentBounds.z), m_vCurrentBounds.w);
		DrawCircle(new Vector3(m_vCurrentBounds.x, m_vCurrentBounds.y, m_vCurrentBounds.z), m_vCurrentBounds.w);
		DrawCircle(new Vector3(m_vCurrentBounds.x, m_vCurrentBounds.y - m_fHalfHeight, m_vCurrentBounds.z), m_vCurrentBounds.w);
	}

	public void SetIncludePlayer(bool bInclude)
	{
		m_bIncludePlayer = bInclude;
	}

	public Vector3 GetTarget()
	{
		return new Vector3(m_vCurrentBounds.x, m_vCurrentBounds.y, m_vCurrentBounds.z);
	}

	public float GetRadius()
	{
		return m_vCurrentBounds.w;
	}

	public float GetHalfHeight()
	{
		return m_fHalfHeight;
	}

	public void Reset()
	{
		// Only clears the flag; the blend value is kept.
		m_bInitialised = false;
	}

	// ----------------------------------------------------------------
	// Debug
	// ----------------------------------------------------------------
	private void DrawCircle(Vector3 vPos, float fR)
	{
		Vector3 pt = Vector3.zero;
		for (int i = 0; i <= 32; i++)
		{
			float num = (float)i / 16f * 3.1415927f;
			Vector3 b = vPos;
			b.x += Mathf.Sin(num) * fR;
			b.z += Mathf.Cos(num) * fR;
			if (i > 0)
			{
				Debug.DrawLine(b, pt, Color.red);
			}
			pt = b;
		}
	}

	// ----------------------------------------------------------------
	// Statics
	// ----------------------------------------------------------------
	public static Vector4 ComputeBoundingCircle(IList<Vector3> points)
	{
		// Works on the XZ plane only and returns (centre x, 0, centre z, radius); no points gives
		// all zeros.
		if(points.Count == 0)
		{
			return Vector4.zero;
		}

		float przR;

		float fMU = 0.0001f;
		Vector3 vCenter = points[0];
		vCenter.y = 0f;
		for (int k = 0; k < 2; k++)
		{
			for (int i = 0; i < points.Count; i++)
			{
				Vector3 vPos = points[i];
				vPos.y = 0f;
				Vector3 vDir = vPos - vCenter;
				przR = vDir.magnitude;
				if (przR > fMU)
				{
					float fR = przR / fMU;
					float fR2 = fR * fR;
					// With radius 1 and a point at distance 3, fR is 3, the radius becomes 0.5·(3
					// + 1/3) ≈ 1.667 and the centre moves 4/9 of the way, 1.333, toward the point,
					// which then lies on the new circle.
					fMU = 0.5f * (fR + 1f / fR) * fMU;
					vCenter = (1f + 1f / fR2) * 0.5f * vCenter + (1f - 1f / fR2) * 0.5f * vPos;
				}
			}
		}
		for (int l = 0; l < points.Count; l++)
		{
			Vector3 vPos = points[l];
			vPos.y = 0f;
			Vector3 vDir = vPos - vCenter;
			przR = vDir.magnitude;
			if (przR > fMU)
			{
				// A point at distance 6 from a radius-2 circle gives radius 4, and the centre
				// moves 2 toward it so the point sits on the edge.
				fMU = (fMU + przR) / 2f;
				vCenter = vCenter + (przR - fMU) / przR * vDir;
			}
		}
		Vector4 vBoundingCircle = new Vector4(vCenter.x, 0f, vCenter.z, fMU);
		return vBoundingCircle;
	}
	// ----------------------------------------------------------------
	// Internals
	// ----------------------------------------------------------------
	private float m_fYMin;
	private float m_fYMax;
	private float m_fHalfHeight;
	bool m_bInitialised;
	bool m_bIncludePlayer;
	private List<Vector3> m_Points = new List<Vector3>();
	Vector4 m_vBounds = Vector3.zero;
	Vector4 m_vCurrentBounds = Vector3.zero;
	private float m_fBlendToSpline = 1f;
}
