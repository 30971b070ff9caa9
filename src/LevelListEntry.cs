using UnityEngine;

/// <summary>
/// One level on the testers' mission list; pressing it starts the level's first challenge.
/// </summary>
public class LevelListEntry : MonoBehaviour
{
	[SerializeField]
	private DrateLinMeshPro m_label;

	private GameDataLevel m_level;

	public void Init(GameDataLevel level)
	{
		m_level = level;
		m_label.text = level.GetID() + " " + GameText.Get(level.GetName());
	}

	public void OnPressed()
	{
		UIActions_Missions.GetInstance().SetCurrentMission(GameData.GetInstance().GetLevelIndexByID(m_level.GetID()));
		UIActions_Missions.GetInstance().SetSelectedChallengeIndex(0);
		UIActions_Missions.GetInstance().EnterMission();
	}
}
