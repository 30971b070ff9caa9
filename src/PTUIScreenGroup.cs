using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Root of a screen group scene. On load it hands itself to PTUIScreenManager, which registers the
/// screens under it; the dialogs and notifications under loaded groups are what the dialog and
/// notification managers list by name.
/// </summary>
public class PTUIScreenGroup : MonoBehaviour
{
	[SerializeField]
	private PTUICommon m_UICommon;

	/// <summary>
	/// Scene loaded with the first group, if it is not the current scene; empty for none.
	/// </summary>
	[SerializeField]
	private string m_parentScene = string.Empty;

	private static List<PTUIScreenGroup> s_loadedGroups = new List<PTUIScreenGroup>();

	public PTUICommon UICommon
	{
		get { return m_UICommon; }
	}

	public string ParentScene
	{
		get { return m_parentScene; }
	}

	void Awake()
	{
		s_loadedGroups.Add(this);
		PTUIScreenManager.OnScreenGroupLoaded(this);
	}

	void OnDestroy()
	{
		s_loadedGroups.Remove(this);
	}

	public string GetSceneName()
	{
		return gameObject.scene.name;
	}

	/// <summary>
	/// Points the canvases that used this group's own cameras at the shared ones.
	/// </summary>
	public void FixCanvasCameras(PTUICommon uiCommon)
	{
		Canvas[] canvases = GetComponentsInChildren<Canvas>(true);
		for (int i = 0; i < canvases.Length; i++)
		{
			Camera cam = canvases[i].worldCamera;
			if (cam == null)
			{
				continue;
			}
			if (cam == m_UICommon.m_UIBackgroundCamera)
			{
				canvases[i].worldCamera = uiCommon.m_UIBackgroundCamera;
			}
			else if (cam == m_UICommon.m_UIMainCamera)
			{
				canvases[i].worldCamera = uiCommon.m_UIMainCamera;
			}
			else if (cam == m_UICommon.m_UIDialogCamera)
			{
				canvases[i].worldCamera = uiCommon.m_UIDialogCamera;
			}
		}
	}

	/// <summary>
	/// The first component of type T named strName under any loaded group, active or not.
	/// </summary>
	public static T FindListed<T>(string strName) where T : Component
	{
		for (int i = 0; i < s_loadedGroups.Count; i++)
		{
			T[] found = s_loadedGroups[i].GetComponentsInChildren<T>(true);
			for (int n = 0; n < found.Length; n++)
			{
				if (found[n].name == strName)
				{
					return found[n];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Every component of type T under the loaded groups, active or not.
	/// </summary>
	public static List<T> FindAllListed<T>() where T : Component
	{
		List<T> all = new List<T>();
		for (int i = 0; i < s_loadedGroups.Count; i++)
		{
			all.AddRange(s_loadedGroups[i].GetComponentsInChildren<T>(true));
		}
		return all;
	}
}
