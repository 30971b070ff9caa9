/*
 * Holds the results of a finished mission: score parts, time and health bonuses, kills and misses,
 * XP and levelling, currency rewards and salvage, loot, stars, revives and flags for the results
 * screen. It has no behaviour of its own; other code fills and reads its public fields.
 */
using System.Collections.Generic;

public class ScoreDataResults
{
	public int 	m_baseScore = 0;
	public int 	m_totalScore = 0;
	public int 	m_timeBonus = 0;
	public float m_timeDiffInSeconds = 0.0f;
    public float m_timeBonusScale = 1.0f;
	public float m_actualTimePlayerStop = 0.0f;
	public float m_expectedTimePlayerToStop = 0.0f;
	public float m_patrolTimeBonusPercentage = 0.0f;
	public int 	m_healthBonus = 0;
	public float m_healthBonusPercentage = 0.0f;
	public bool m_newHighScore = false;
	public int m_numKills;
	public int m_numMisses;
	public int	m_xpEarned;
	public int  m_levelBefore;
	public int	m_xpBefore;
	public bool m_levelledUp;
	public int m_xpFromMission;
	public int m_softCurrencyReward;
    public int m_softCurrencySalvaged;
	public int m_softCurrencyAwarded;
    public int m_softCurrencySalvagedBaseAmount;
    public int m_hardCurrencyReward;
    public PatrolRank m_patrolRank;
	public float m_timeElapsed;
	/// <summary>
	/// The loot list starts empty rather than null, so callers can add to it without creating it
	/// first.
	/// </summary>
	public List<InventoryItem> m_loot = new List<InventoryItem>();
	public bool	m_bonusItemEarned = false;
	/// <summary>
	/// The quality starts as ItemQuality.Count until some caller sets a real bonus item quality.
	/// </summary>
	public ItemQuality m_bonusItemQuality = ItemQuality.Count;
	public int m_numCrates = 0;

	public int m_stars = 0;
	public float m_starsWithFraction = 0;
	public int m_newStars = 0;
    public int m_reviveCount = 0;
	public bool m_showReviewGameDialog = false;
    public bool m_firstTimeIntoResultsScreen = false;
    /// <summary>
    /// Both salvage multipliers start at 1.0, so they leave the salvaged amount unchanged until
    /// set.
    /// </summary>
    public float m_softCurrencySalvagedVIPAndConsumableMultiplier = 1.0f;
    public float m_softCurrencySalvagedRankMultiplier = 1.0f;
};
