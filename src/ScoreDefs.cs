/*
 * Loads score definitions, scoring parameters and per-challenge-type XP definitions from XML as a
 * PTXmlResource. PostLoad indexes score definitions by ID so that Get can find them, and Get finds
 * nothing until PostLoad has run. CalculateMissionStarXP turns newly earned stars into XP, using
 * the matching challenge definition's star weights and a scale factor taken from the mission
 * level.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

public class ScoreDefs : PTXmlResource
{
	[XmlAttribute("Type")]
	public string Type
	{
		// The getter returns a fixed name and the setter discards input, so the serialized Type
		// attribute always reads ScoreDefs, whatever the XML held.
		get { return "ScoreDefs"; }
		set { }
	}

	private List<ScoreDef> m_scoreDefList = new List<ScoreDef>();

	public List<ScoreDef> ScoreDefList
	{
		get { return m_scoreDefList; }
		set { m_scoreDefList = value; }
	}

	private List<ChallengeXPDef> m_challengeXPDefs = new List<ChallengeXPDef>();

	public List<ChallengeXPDef> ChallengeXPDefs
	{
		get
		{
			return m_challengeXPDefs;
		}
		set
		{
			m_challengeXPDefs = value;
		}
	}
		
	Dictionary<string, ScoreDef> m_scoreDefDict = new Dictionary<string, ScoreDef>();

    [XmlAttribute("ScoringParams")]
    ScoreDefParams m_Params;

    public ScoreDefParams ScoringParams
    {
        get
        {
            return this.m_Params;
        }

        set
        {
            this.m_Params = value;
        }
    }

	public ScoreDef Get(string id)
	{
		ScoreDef scoreDef = null;
		// Returns null when the ID is unknown or PostLoad has not yet filled the dictionary. A
		// null ID throws, because Dictionary does not accept null keys.
		m_scoreDefDict.TryGetValue(id, out scoreDef);
		return scoreDef;
	}

	public override void PostLoad()
	{
		m_scoreDefDict.Clear();
		for (int i = 0; i < ScoreDefList.Count; ++i)
		{
			// Dictionary.Add throws on a duplicate key, so every m_ID in the list must be unique.
			m_scoreDefDict.Add(ScoreDefList[i].m_ID, ScoreDefList[i]);
		}
	}

    public ScoreDefParams GetScoringParams()
    {
        return m_Params;
    }

    public int CalculateMissionStarXP( EChallengeType type, int newStars, int totalStars, int missionLevel )
    {
        GameDataChallenge selectedChallenge = GameData.GetInstance().GetSelectedChallenge();
		// Levels below 1 are clamped to 1 before the scaling data is looked up.
		if( missionLevel < 1 )
		{
			missionLevel = 1;
		}
		if( selectedChallenge.GetSpecialMissionType () == SpecialMissionType.Prologue )
		{
			return 0;
		}
		
        for( int i = 0; i < m_challengeXPDefs.Count; ++i )
		{
			if( m_challengeXPDefs[i].m_challengeType == type )
			{
				int earnedXP = 0;

				// Example: totalStars 3 and newStars 2 give oldStars 1, so the star 2 and star 3
				// weights are added, 0.35 + 0.4 = 0.75 with the default weights.
				int oldStars = totalStars - newStars;
				float xpWeight = 0.0f;
				
				// Overkill missions ignore the real star counts and award only the first-star
				// weight.
				if(selectedChallenge.GetSpecialMissionType () == SpecialMissionType.Overkill )
				{
					oldStars = 0;
					totalStars = 1;
				}
				
				if( oldStars < 1 && totalStars >= 1 )
				{
					xpWeight += m_challengeXPDefs[i].m_star1Weight;
				}
				if( oldStars < 2 && totalStars >= 2 )
				{
					xpWeight += m_challengeXPDefs[i].m_star2Weight;
				}
				if( oldStars < 3 && totalStars >= 3 )
				{
					xpWeight += m_challengeXPDefs[i].m_star3Weight;
				}
				
				float missionScaleFactor = GameData.GetInstance().GetLevellingData().GetEnemyScalingData(missionLevel).fMissionXPScale;
				float xp = m_challengeXPDefs[i].m_xp * missionScaleFactor;
				// The cast truncates toward zero, so weight 0.75 with XP 100 and scale 1.0 gives
				// 75.
				earnedXP = (int)( xpWeight * xp );

				return earnedXP;
			}
		}

        // A challenge type with no matching definition earns 0 XP.
        return 0;
    }
}

public class ScoreDef
{
	[XmlAttribute("ID")]
	public string m_ID = string.Empty;

	[XmlAttribute("BaseScore")]
	public int m_baseScore = 0;

	[XmlAttribute("XP")]
	public int m_xp = 0;

	[XmlAttribute("Stat")]
	public string m_statID = string.Empty;

	[XmlAttribute("MultiInc")]
	public float m_multiplierIncrement = 0.0f;

	[XmlAttribute("MultiFreeze")]
	public float m_multiplierFreezeTime = 0.0f;

	[XmlAttribute("KillTotal")]
	public bool m_killTotal = false;

	[XmlAttribute("SwiftDeathTime")]
	public float m_swiftDeathTime = 0.0f;
};

public class ScoreDefParams
{
    [XmlAttribute("TimeBonusScale")]
	public float m_timeBonusScale = 1.0f;

    [XmlAttribute("HealthBonusScale")]
	public float m_healthBonusScale = 1.0f;

    [XmlAttribute("MultiplierDecayRate")]
	public float m_multiplierDecayRate = 0.5f;

    [XmlAttribute("MultiplierDecayAccTime")]
	public float m_multiplierDecayAccTime = 5.0f;

    [XmlAttribute("MultiplierFreezeAfterCutscene")]
	public float m_multiplierFreezeAfterCutscene = 3.0f;

	[XmlAttribute("SwiftDeathBonusScale")]
	public float m_swiftDeathBonusScale = 1.0f;

	[XmlAttribute("ExecutionBonusScale")]
	public float m_executionBonusScale = 1.0f;

	[XmlAttribute( "KillBeforeSpawnUnitsBonusScale" )]
	public float m_killBeforeSpawnUnitsBonusScale = 1.0f;
};

public class ChallengeXPDef
{
	[XmlAttribute("XP")]
	public float m_xp = 0.0f;

	[XmlAttribute("ChallengeType")]
	public EChallengeType m_challengeType = EChallengeType.Challenge;

	[XmlAttribute("Star1")]
	public float m_star1Weight = 0.25f;

	[XmlAttribute("Star2")]
	public float m_star2Weight = 0.35f;

	[XmlAttribute("Star3")]
	public float m_star3Weight = 0.4f;

};
