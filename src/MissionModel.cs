using UnityEngine;

/// <summary>
/// A mission's model on the campaign map: which level it stands for, where its UI hangs, and its
/// show, hide and unlock animations.
/// </summary>
public class MissionModel : MonoBehaviour
{
	[SerializeField]
	private string m_missionID = string.Empty;
	[SerializeField]
	private GameObject m_uiConnector;
	[SerializeField]
	private GameObject m_missionDetailsUIConnector;
	[SerializeField]
	private Vector2 m_labelOffset = Vector2.zero;
	[SerializeField]
	private GameObject m_model;
	[SerializeField]
	private string m_unlockAnimName = "MissionUnlock";

	private Quaternion m_initialRotation;

	private void Awake()
	{
		m_initialRotation = transform.localRotation;
	}

	public string GetMissionID()
	{
		return m_missionID;
	}

	public int GetMissionIndex()
	{
		return GameData.GetInstance().GetLevelIndexByID(m_missionID);
	}

	public GameObject GetUIConnector()
	{
		return m_uiConnector;
	}

	public GameObject GetMissionDetailsUIConnector()
	{
		return m_missionDetailsUIConnector;
	}

	public Vector2 GetLabelOffset()
	{
		return m_labelOffset;
	}

	public void Show()
	{
		m_model.SetActive(true);
	}

	public void Hide()
	{
		m_model.SetActive(false);
	}

	public void ResetRotation()
	{
		transform.localRotation = m_initialRotation;
	}

	/// <summary>
	/// Back to the map's resting state: shown, facing its first way.
	/// </summary>
	public void Reset()
	{
		Show();
		ResetRotation();
	}

	public void TriggerUnlockingAnim()
	{
		Animation anim = GetComponent<Animation>();
		if (anim != null)
		{
			anim.Play(m_unlockAnimName);
		}
	}
}
