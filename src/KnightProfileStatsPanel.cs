using UnityEngine;

/// <summary>
/// A knight's combat stats and campaign record, one value a line in two columns.
/// </summary>
public class KnightProfileStatsPanel : MonoBehaviour
{
	[SerializeField]
	private DrateLinMeshPro m_combatValues;

	[SerializeField]
	private DrateLinMeshPro m_recordValues;

	/// <summary>
	/// With no stats given, the local player's are worked out from the game's data.
	/// </summary>
	public void PopulateStatsPanel(PlayerStats playerStats, KnightProfileStats profileStats)
	{
		if (playerStats == null)
		{
			GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
			playerData.RecalcStats();
			playerStats = playerData.GetStats();
		}

		if (profileStats == null)
		{
			profileStats = new KnightProfileStats();
			profileStats.PopulateForLocalPlayer();
		}

		float baseHP = GameData.GetInstance().GetLevellingData().GetPlayerBaseHP();
		m_combatValues.text =
			(playerStats.m_fHPScale * baseHP).ToString("n0") + "\n" +
			playerStats.m_iItemToughness.ToString("n0") + "\n" +
			playerStats.m_iItemStrength.ToString("n0") + "\n" +
			playerStats.m_fCritChance.ToString("p1") + "\n" +
			playerStats.m_fCritDamage.ToString("p1");

		m_recordValues.text =
			profileStats.m_NumMissionsCompleted + " / " + profileStats.m_TotalMissions + "\n" +
			profileStats.m_TotalScore.ToString("n0") + "\n" +
			profileStats.m_NumCampaignMedals + "\n" +
			profileStats.m_NumPatrolMedals + "\n" +
			profileStats.m_NumDailyEventsEntered + "\n" +
			profileStats.m_NumDeaths + "\n" +
			profileStats.m_NumOrksKilled + "\n" +
			profileStats.m_NumChaosKilled;
	}
}
