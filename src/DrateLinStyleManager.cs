/*
 * Forwards a font-set choice to every assigned, non-null style asset and can optionally restyle
 * text afterwards. Restyling calls ApplyStyle(true) on each DrateLinMeshPro in the scene found
 * under a PTUIScreenGroup.
 */
using UnityEngine;

public class DrateLinStyleManager : MonoBehaviour 
{
	public DrateLinStyle[] m_AllStyles;

	private static DrateLinStyleManager s_instance = null;

	public DrateLinStyleManager()
	{
		// Whichever instance was constructed last becomes the one GetInstance returns.
		s_instance = this;
	}

	public static DrateLinStyleManager GetInstance()
	{
		return s_instance;
	}

	public void SelectFontSet(EPTFontSet fontSet, bool forceTextRefresh = false)
	{
		for (int i = 0; i < m_AllStyles.Length; ++i)
		{
			if (m_AllStyles[i] != null)
			{
				m_AllStyles[i].SelectFontSet(fontSet);
			}
		}

		// The refresh runs only after every style has switched, so restyled text picks up the new
		// fonts.
		if (forceTextRefresh)
		{
			ForceReapplyTextStyle();
		}
	}

	public static void ForceReapplyTextStyle()
	{
		PTUIScreenGroup[] screens = FindObjectsOfType<PTUIScreenGroup>();

		for (int i = 0; i < screens.Length; ++i)
		{
			ForceRestyleRecursive(screens[i].transform);
		}
	}

	/// <summary>
	/// Depth-first walk that restyles every DrateLinMeshPro in the subtree, including the screen
	/// group's own object.
	/// </summary>
	private static void ForceRestyleRecursive(Transform t)
	{
		DrateLinMeshPro text = t.GetComponent<DrateLinMeshPro>();

		if (text != null)
		{
			text.ApplyStyle(true);
		}

		for (int i = 0; i < t.childCount; ++i)
		{
			ForceRestyleRecursive(t.GetChild(i));
		}
	}
}
