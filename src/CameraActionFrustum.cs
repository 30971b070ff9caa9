/*
 * Computes a camera look direction that frames every hostile object and the player. Process
 * gathers the objects, widens a pair of horizontal edge directions to cover each object's radius,
 * and tracks the lowest and highest elevation angles seen from the camera. It combines these into
 * m_vTargetDir, which GetTargetDir returns until the next Process call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CameraActionFrustum
{
	// Init
	public CameraActionFrustum()
	{
	}

	// ----------------------------------------------------------------
	// Public methods
	// ----------------------------------------------------------------
	public void Process(Vector3 vCamPos, Vector3 vInitialDir, float fTimeStep)
	{
		Plane plane = new Plane(vInitialDir, vCamPos);
		this.m_Objs.Clear();
		AttackableObjectManager.GetHostileObjects(this.m_Objs);
		// Counted before the player is appended, so the hostile count excludes the player.
		this.m_iNumActiveHostiles = this.m_Objs.Count;
		this.m_Objs.Add(Game.GetInstance().GetPlayer());
		// The passed direction is replaced by the unit direction from camera to player; its
		// horizontal part seeds both edge directions and its elevation seeds both angle limits.
		vInitialDir = (Game.GetInstance().GetPlayer().GetPosition() - vCamPos).normalized;
		Vector3 vector = vInitialDir;
		vector.y = 0f;
		Vector3 vector2 = vector;
		Vector3 vector3 = vector;
		Vector3 vector4 = vector;
		Vector3 vector5 = vector;
		float num = Mathf.Asin(vInitialDir.y);
		float num2 = Mathf.Asin(vInitialDir.y);
		foreach (AttackableObject attackableObject in this.m_Objs)
		{
			Vector3 position = attackableObject.transform.position;
			Vector3 vector6 = position - vCamPos;
			Vector3 normalized = new Vector3(-vector6.z, 0f, vector6.x).normalized;
			Vector3 vector7 = vector6 - normalized * attackableObject.ApproxRadius;
			Vector3 vector8 = vector6 + normalized * attackableObject.ApproxRadius;
			vector7.y = (vector8.y = 0f);
			// An object's edges are its offset plus or minus ApproxRadius along the horizontal
			// perpendicular; the sign of this 2D cross product tells whether an edge lies outside
			// the bracket, so vector3 is pushed out on one side and vector2 on the other.
			if (vector3.x * -vector8.z + vector3.z * vector8.x < 0f)
			{
				vector3 = vector8.normalized;
			}
			if (vector2.x * -vector7.z + vector2.z * vector7.x > 0f)
			{
				vector2 = vector7.normalized;
			}
			Vector3 v = vector6;
			// Elevation of the object's base; an object exactly at the camera gives NaN here,
			// which fails the comparison and is ignored.
			float num3 = Mathf.Asin(v.y / v.magnitude);
			if (num3 < num2)
			{
				num2 = num3;
			}
			Vector3 v2 = vector6 + new Vector3(0f, attackableObject.ApproxHeight, 0f);
			num3 = Mathf.Asin(v2.y / v2.magnitude);
			if (num3 > num)
			{
				num = num3;
			}
		}
		float num4 = (num + num2) * 0.5f;
		Vector3 vector9 = (0.5f * (vector2 + vector3)).normalized;
		// Both edges are pitched by the middle elevation: limits of -0.2 and 0.4 radians give 0.1,
		// and adding tan(0.1) ≈ 0.1 to a unit horizontal vector tilts it up by about 0.1 radians.
		vector2.y += Mathf.Tan(num4);
		vector3.y += Mathf.Tan(num4);
		this.m_vTargetDir = 0.5f * (vector2 + vector3);
		this.m_vTargetDir.Normalize();
		Debug.DrawLine(vCamPos, vCamPos + vector3 * 50f);
		Debug.DrawLine(vCamPos, vCamPos + vector2 * 50f);
	}

	public Vector3 GetTargetDir()
	{
		return this.m_vTargetDir;
	}

	public int GetNumActiveHostiles()
	{
		return this.m_iNumActiveHostiles;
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
	// Internals
	// ----------------------------------------------------------------
	private Vector3 m_vTargetDir;
	private int m_iNumActiveHostiles;
	private List<AttackableObject> m_Objs = new List<AttackableObject>();
}
