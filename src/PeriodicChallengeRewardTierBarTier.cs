/*
 * Shows one tier marker of the tier bar: rank icon, top-X text, short rank name, and a highlight
 * frame with a sheen effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class PeriodicChallengeRewardTierBarTier : MonoBehaviour 
{
	[SerializeField] protected GameObject m_HighlightRoot;
	[SerializeField] protected Image m_RankIcon;
	[SerializeField] protected DrateLinMeshPro m_RankName;
	[SerializeField] protected DrateLinMeshPro m_RankInfo;
	[SerializeField] protected UnityEngine.UI.PTImageSheen m_SheenEffect;

	protected int m_tierIdx = 0;
	protected float m_topNValue = 0;

	
	public void Init(int tierIdx, PeriodicChallengeRewards rewards, bool highlighted=false)
	{
		m_tierIdx = tierIdx;

		// Only single-player and multiplayer contexts pick a rank icon; any other context leaves
		// the current sprite in place.
		switch(rewards.Context)
		{
		case PeriodicChallengeContext.Singleplayer:
			m_RankIcon.sprite = UIIcons.GetInstance().GetChallengeRankIcon(m_tierIdx); 
			break;
		case PeriodicChallengeContext.Multiplayer:
			m_RankIcon.sprite = UIIcons.GetInstance().GetMultiplayerRankIcon(m_tierIdx);
			break;
		default:
			break;
		}
		m_RankInfo.text = rewards.GetTopPlayersString(PeriodicChallengeRewards.StringType.TopX, tierIdx);
		// tierIdx is 0-based, while the rank name is requested with the 1-based tier number.
		m_RankName.text = GameDataPeriodicChallengeBase.GetRankString(GameDataPeriodicChallengeBase.RankStringType.Short, rewards.Context, tierIdx+1);
		m_HighlightRoot.SetActive(highlighted);
		m_SheenEffect.enabled = highlighted;
	}
}
