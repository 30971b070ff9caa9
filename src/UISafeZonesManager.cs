/*
 * Holds safe-zone margins for the four screen edges and a UI height in vertical lines, read
 * through static getters from the instance set in Awake. Init clears the active flag and destroys
 * the guides object, so SafeZonesActive reads false even while an instance exists.
 */
using UnityEngine;

public class UISafeZonesManager : MonoBehaviour
{
	private static UISafeZonesManager s_instance = null;

	public static bool s_editor_continuousUpdate = false;

	private bool m_safeZonesActive;

	[Header("Global UI Scaling")]
	[SerializeField]
	public bool m_autoCompensate;

	[Header("On-Screen Guides")]
	[SerializeField]
	public GameObject m_onscreenGuidesObject;

	[SerializeField]
	public bool m_showOnscreenGuides;

	[Header("Safezone Dimensions")]
	[SerializeField]
	[Range(0f, 200f)]
	public float m_safeZone_left = 100f;

	[SerializeField]
	[Range(0f, 200f)]
	public float m_safeZone_right = 100f;

	[SerializeField]
	[Range(0f, 200f)]
	public float m_safeZone_top = 100f;

	[SerializeField]
	[Range(0f, 200f)]
	public float m_safeZone_bottom = 100f;

	[SerializeField]
	[Range(900f, 1300f)]
	public float m_uiVerticalLines = 1080f;

	private bool m_showGuidesLastFrame = true;

	public static bool SafeZonesActive
	{
		get
		{
			if (s_instance == null)
			{
				return false;
			}
			return s_instance.m_safeZonesActive;
		}
	}

	private void Awake()
	{
		s_instance = this;
		Init();
	}

	private void Init()
	{
		m_safeZonesActive = false;
		Object.Destroy(m_onscreenGuidesObject);
	}

	public static float[] GetSafeZonesArray_LRTB()
	{
		if (s_instance == null)
		{
			// With no instance, all four margins read 0.
			return new float[4];
		}
		return new float[4]
		{
			s_instance.m_safeZone_left,
			s_instance.m_safeZone_right,
			s_instance.m_safeZone_top,
			s_instance.m_safeZone_bottom
		};
	}

	/// <summary>
	/// The array order is left, right, top, bottom.
	/// </summary>
	public static void GetSafeZones(out float left, out float right, out float top, out float bottom)
	{
		float[] safeZonesArray_LRTB = GetSafeZonesArray_LRTB();
		left = safeZonesArray_LRTB[0];
		right = safeZonesArray_LRTB[1];
		top = safeZonesArray_LRTB[2];
		bottom = safeZonesArray_LRTB[3];
	}

	/// <summary>
	/// Unlike the other getters, this reads s_instance with no null check, so an instance must
	/// exist.
	/// </summary>
	public static float GetUIVerticalLines()
	{
		if (s_instance.m_autoCompensate)
		{
			// With the default 100 top and 100 bottom, this gives 1080 + 100 + 100 = 1280.
			return 1080f + s_instance.m_safeZone_top + s_instance.m_safeZone_bottom;
		}
		return s_instance.m_uiVerticalLines;
	}
}
