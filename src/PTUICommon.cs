using UnityEngine;

/// <summary>
/// The UI cameras and event system that a screen group scene carries. The first group to load
/// keeps its copy for all groups (see PTUIScreenManager.OnScreenGroupLoaded).
/// </summary>
public class PTUICommon : MonoBehaviour
{
	public Camera m_UIBackgroundCamera;
	public Camera m_UIMainCamera;
	public Camera m_UIDialogCamera;
	public GameObject m_EventSystem;
}
