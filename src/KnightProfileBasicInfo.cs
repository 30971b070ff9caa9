using UnityEngine;

/// <summary>
/// The heading of a knight's profile: knight name, the player's social name, level and gear
/// score.
/// </summary>
public class KnightProfileBasicInfo : MonoBehaviour
{
	[SerializeField]
	private DrateLinMeshPro m_knightName;

	[SerializeField]
	private DrateLinMeshPro m_socialName;

	[SerializeField]
	private DrateLinMeshPro m_level;

	[SerializeField]
	private DrateLinMeshPro m_gearScore;

	/// <summary>
	/// A downloaded profile, which may be the local player's own.
	/// </summary>
	public void Show(KnightProfile profile)
	{
		KnightState knightState = profile.GetKnightState();
		Fill(profile.GetAccountName(), profile.GetSocialName(), knightState.Level, knightState.CalcTotalGearScore());
	}

	/// <summary>
	/// The local player, from the game's own data.
	/// </summary>
	public void ShowPlayer(string localName, string socialName)
	{
		GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
		Fill(localName, socialName, playerData.GetCurrentLevel(), playerData.GetGearScore());
	}

	private void Fill(string knightName, string socialName, int level, int gearScore)
	{
		m_knightName.text = knightName;
		m_socialName.text = socialName;
		m_level.text = level.ToString();
		m_gearScore.text = GameText.GetGearScoreString(gearScore);
	}
}
