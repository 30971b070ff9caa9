using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using System.Collections.Generic;


public class PTUISafeZone : MonoBehaviour
{
	public RectTransform							m_safeZoneRoot;
	private Canvas									m_canvas;
	private CanvasScaler							m_canvasScaler;

	[Header("Compensated Objects...")]
	[FormerlySerializedAs("m_excludedObjects")]
	public List<RectTransform>						m_fullyCompensated = new List<RectTransform>();
	public List<RectTransform>						m_compensatedXOnly = new List<RectTransform>();
	public List<RectTransform>                      m_compensatedYOnly = new List<RectTransform>();


	protected void Awake()
	{
		if( !UISafeZonesManager.SafeZonesActive )
		{
			// With safe zones off, the root is reset to fill its parent with zero offsets, so it
			// adds no inset.
			base.enabled = false;

			if( m_safeZoneRoot != null )
			{
				m_safeZoneRoot.anchorMin = Vector2.zero;
				m_safeZoneRoot.anchorMax = Vector2.one;
				m_safeZoneRoot.offsetMin = Vector2.zero;
				m_safeZoneRoot.offsetMax = Vector2.zero;
			}

			return;
		}

		m_canvas = GetComponent<Canvas>();
		m_canvasScaler = GetComponent<CanvasScaler>();

		if( m_canvas == null )
		{
			base.enabled = false;
			return;
		}

		if( m_safeZoneRoot == null )
		{
			// The root must exist before SetupSafeZone writes its offsets.
			AutoCreateSafezoneRect();
		}

		SetupSafeZone();
		SetupCanvasScales();
	}

	void AutoCreateSafezoneRect()
	{
		GameObject rootObject = new GameObject("SafeZoneRoot(Auto)", typeof( RectTransform ));

		Transform safeZoneRootTransform = rootObject.transform;
		safeZoneRootTransform.SetParent(this.transform,false);

		// cache rect transform onto member
		m_safeZoneRoot = rootObject.GetComponent<RectTransform>();

		// take a snapshot of the children, reparenting while enumerating would skip some
		List<Transform> children = new List<Transform>();
		foreach(Transform childTransform in this.transform)
			children.Add(childTransform);

		// push all children that are not excluded as children to the safezone root 
		foreach(Transform childTransform in children)
		{
			// The new root is already a child of this transform, so it must not be reparented into
			// itself.
			if( childTransform == safeZoneRootTransform )
				continue;

			RectTransform rect = childTransform.GetComponent<RectTransform>();
			if( rect == null )
				continue;

			// Fully compensated children stay under this transform and are not moved into the
			// root.
			if( m_fullyCompensated.Contains(rect) )
				continue;
		
			childTransform.SetParent(safeZoneRootTransform,false);
		}
	}

	private void SetupSafeZone()
	{
		float fLeft,fRight,fTop,fBottom;
		UISafeZonesManager.GetSafeZones(out fLeft,out fRight,out fTop,out fBottom);

		// setup Safe Zone Parent...
		m_safeZoneRoot.anchorMin = Vector2.zero;
		m_safeZoneRoot.anchorMax = Vector2.one;
		// Offsets are in the parent's units. A left margin of 44 and a top margin of 30 give
		// offsetMin.x = 44 and offsetMax.y = -30, so the root shrinks inward on each side.
		m_safeZoneRoot.offsetMin = new Vector2(fLeft, fBottom);
		m_safeZoneRoot.offsetMax = new Vector2(-fRight, -fTop);


		// loop over compensated items..
		foreach(RectTransform tRect in m_fullyCompensated)
		{
			// push item out of safe zone...
			tRect.offsetMin = new Vector2(-fLeft, -fBottom);
			// The signs are the root's offsets reversed, so a child that is stretched to fill the
			// root ends up at the screen edges again. For example, a left margin of 44 gives
			// offsetMin.x = -44.
			tRect.offsetMax = new Vector2(fRight, fTop);
		}

		foreach(RectTransform tRect in m_compensatedXOnly)
		{
			// push item out of safe zone...
			tRect.offsetMin = new Vector2(-fLeft, tRect.offsetMin.y);
			tRect.offsetMax = new Vector2(fRight, tRect.offsetMax.y);
		}

		foreach(RectTransform tRect in m_compensatedYOnly)
		{
			// push item out of safe zone...
			tRect.offsetMin = new Vector2(tRect.offsetMin.x, -fBottom );
			tRect.offsetMax = new Vector2(tRect.offsetMax.x, fTop);
		}
	}

	/// <summary>
	/// Keeps the reference width and replaces the height with the device's vertical line count.
	/// </summary>
	void SetupCanvasScales()
	{
		// setup the canvas scaler to use device specific vertical lines as reference resolution.
		m_canvasScaler.referenceResolution = new Vector2( m_canvasScaler.referenceResolution.x, UISafeZonesManager.GetUIVerticalLines());
	}
}
