/*
 * Turns one periodic challenge record, received as GameSparks GSData, into four plain objects:
 * definition, state, knight loadout and rewards. Init reads the challenge id, parses each named
 * sub-object, then works out the reward context from the definition's special type. Missing fields
 * fall back to defaults in the parsers. Knight quality or weapon names that can't be parsed don't
 * throw; they switch the state's Active flag off, and because ParseState runs before ParseKnight,
 * those writes are kept.
 */
using System;
using System.Collections.Generic;
using GameSparks.Core;
using UnityEngine;

/// <summary>
/// Definition values as filled by ParseDef; if the definition object is absent, they keep their
/// default values.
/// </summary>
public class PeriodicChallengeDef
{
    public string ChallengeName;
    public string ChallengeInfo;
    public string ChallengeDesc;
    public int ChallengeListSortOrder;
    public string ChallengeImage;
    public float xpMultiplier;
    public List<int> RetryCosts;
    public int RetryAttemptsWithAdvert;
    public bool AllowLootDrops;
    public int MinLevel;
    public int MaxLevel;
    public int MinGearRating;
    public int MaxGearRating;
    public string SpecialType;
    public List<string> AllowedGameplayIDs;
    public List<string> AllowedAltEnvironmentIDs;

    //CC - Collectable Data
    public string CollectablesType;
    public int CollectablesTotal;

    /// <summary>
    /// Compares SpecialType exactly and with case; null or any other text gives None.
    /// </summary>
    public PeriodicChallengeSpecialType GetSpecialType()
    {
        switch (this.SpecialType)
        {
            case "Renegade":
                return PeriodicChallengeSpecialType.Renegade;
            case "Multiplayer":
                return PeriodicChallengeSpecialType.Multiplayer;
            case "Demon":
                return PeriodicChallengeSpecialType.Demon;
            case "Anniversary":
                return PeriodicChallengeSpecialType.Anniversary;
            case "AnniversaryLivery":
                return PeriodicChallengeSpecialType.AnniversaryLivery;
            case "Styrix":
                return PeriodicChallengeSpecialType.Styrix;
        }
        return PeriodicChallengeSpecialType.None;
    }

    /// <summary>
    /// Needs both a non-empty type and a positive total; ParseDef sets the two together or not at
    /// all.
    /// </summary>
    public bool HasCollectables()
    {
        return !String.IsNullOrEmpty(this.CollectablesType) && this.CollectablesTotal > 0;
    }
}

public class PeriodicChallengeState
{
    public bool Active;
    public bool WasAutoRestarted;

    /// <summary>
    /// Set by ParseState from milliseconds since the Unix epoch, and the same goes for EndDate.
    /// </summary>
    public System.DateTime StartDate;

    public System.DateTime EndDate;

    public int ChallengeIndex;
    public int Seed;
    public string Environment;
    /// <summary>
    /// After ParseState this holds at least one entry: the current leaderboard id is used when the
    /// stored history is empty.
    /// </summary>
    public List<string> History;

    public string LeaderboardID;

    public int RescanOpponentCost;
    public int MaxVideoAdsRescansPerDay;

    public string StartDay;
}

/// <summary>
/// Opponent knight setup; when UsePlayerKnight is true only Level is read, and the other fields are
/// left unset.
/// </summary>
public class PeriodicChallengeKnight
{
    public bool UsePlayerKnight;

    public int Level;
    public string Livery;
    public ItemQuality Quality;

    public ItemSubType GunSlot;
    public ItemSubType CannonSlot;
    public ItemSubType CarapaceSlot;
    public ItemSubType MeleeSlot;
}

public class PeriodicChallengeRewards
{
    public enum StringType
    {
        TopX,
        TopXPlayers,
        TopNPlayersWin
    }

    /// <summary>
    /// A negative tier counts players and a non-negative tier is a percentage; GetTopPlayersString
    /// reads the sign and shows the absolute value.
    /// </summary>
    public List<float> Tiers;

    public List<List<string>> Rewards;
    public List<List<string>> DailyParticipationRewards;
    public PeriodicChallengeContext Context;

    /// <summary>
    /// Picks a text key from the string type and the sign of Tiers[tier], which must be a valid
    /// index. Example: -10 with TopX uses STR_TOP_X_PLAYERS_SHORT with 10, and 25 uses
    /// STR_TOP_X_PERCENTAGE with 25. Tiers of 100 or more return an empty string for TopX and
    /// TopXPlayers but not for TopNPlayersWin.
    /// </summary>
    public string GetTopPlayersString( StringType stringType, int tier )
    {
        float tierValue = Tiers[tier];

        bool isPlayerNumber = tierValue < 0;

        string stringConst = String.Empty;
        switch( stringType )
        {
        case StringType.TopX:
            stringConst = isPlayerNumber ? "STR_TOP_X_PLAYERS_SHORT" : "STR_TOP_X_PERCENTAGE";
            if( tierValue >= 100 )
            {
                return string.Empty;
            }
            break;

        case StringType.TopXPlayers:
            stringConst = isPlayerNumber ? "STR_TOP_X_PLAYERS" : "STR_TOP_X_PERCENTAGE";
            if( tierValue >= 100 )
            {
                return string.Empty;
            }
            break;

        case StringType.TopNPlayersWin:
            stringConst = isPlayerNumber ? "STR_EVENT_TOP_X_PLAYERS_WIN" : "STR_EVENT_TOP_XPC_PLAYERS_WIN";
            break;
        }

        return GameText.Get( stringConst, false, Mathf.Abs( tierValue ) );
    }
}

public class PeriodicChallengeData
{
    public string m_challengeID;

    public PeriodicChallengeDef m_ChallengeDef = new PeriodicChallengeDef();
    public PeriodicChallengeState m_ChallengeState = new PeriodicChallengeState();
    public PeriodicChallengeKnight m_ChallengeKnight = new PeriodicChallengeKnight();
    public PeriodicChallengeRewards m_ChallengeRewards = new PeriodicChallengeRewards();

    /// <summary>
    /// The record is expected to hold a ChallengeID string and up to four sub-objects; each parser
    /// handles its own missing object.
    /// </summary>
    public void Init( GSData pcDataObj )
    {
        m_challengeID = pcDataObj.GetString("ChallengeID");

        ParseDef(pcDataObj.GetGSData("PeriodicChallengeDef"));
        ParseState(pcDataObj.GetGSData("PeriodicChallengeState"));
        ParseKnight(pcDataObj.GetGSData("PeriodicChallengeKnight"));
        ParseRewards(pcDataObj.GetGSData("PeriodicChallengeRewards"));

        // Relies on ParseDef having already set SpecialType; only Multiplayer maps to the
        // multiplayer context, and everything else, None included, is single-player.
        m_ChallengeRewards.Context = m_ChallengeDef.GetSpecialType() == PeriodicChallengeSpecialType.Multiplayer ?
                PeriodicChallengeContext.Multiplayer :
                PeriodicChallengeContext.Singleplayer;
    }

    /// <summary>
    /// Missing numeric fields take defaults: sort order 0, xp multiplier 1, level range 1 to 50,
    /// gear range 0 to 5000, one retry with an advert, no loot drops.
    /// </summary>
    private void ParseDef( GSData defData )
    {
        if( defData != null )
        {
            m_ChallengeDef.ChallengeName = defData.GetString( "ChallengeName" );
            m_ChallengeDef.ChallengeInfo = defData.GetString( "ChallengeInfo" );
            m_ChallengeDef.ChallengeDesc = defData.GetString( "ChallengeDesc" );
            m_ChallengeDef.ChallengeListSortOrder = defData.GetInt( "ChallengeListSortOrder" ) ?? 0;
            m_ChallengeDef.ChallengeImage = defData.GetString( "ChallengeImage" );
            m_ChallengeDef.xpMultiplier = defData.GetFloat( "xpMultiplier" ) ?? 1f;
            m_ChallengeDef.MinLevel = defData.GetInt( "MinLevel" ) ?? 1;
            m_ChallengeDef.MaxLevel = defData.GetInt( "MaxLevel" ) ?? 50;
            m_ChallengeDef.MinGearRating = defData.GetInt( "MinGearRating" ) ?? 0;
            m_ChallengeDef.MaxGearRating = defData.GetInt( "MaxGearRating" ) ?? 5000;
            m_ChallengeDef.SpecialType = defData.GetString( "SpecialType" );

            // Stored as returned, with no default list put in its place.
            List<int> retryCosts = defData.GetIntList("RetryCosts");
            m_ChallengeDef.RetryCosts = retryCosts;

            m_ChallengeDef.RetryAttemptsWithAdvert = defData.GetInt( "RetryAttemptsWithAdvert" ) ?? 1;
            m_ChallengeDef.AllowLootDrops = defData.GetBoolean( "AllowLootDrops" ) ?? false;

            // Gameplayer
            List<string> allowedGameplayIDs = new List<string>();
            if (defData.ContainsKey("AllowedGameplayIDs"))
            {
                allowedGameplayIDs = defData.GetStringList("AllowedGameplayIDs");
            }
            m_ChallengeDef.AllowedGameplayIDs = allowedGameplayIDs ;

            // Alternative Environment
            List<string> allowedAltEnvIDs = new List<string>();
            // Keeps only ids that GameData resolves to a level and drops unknown ones. A missing
            // key, a null list or an empty list all give an empty list.
            if (defData.ContainsKey("AllowedAlternativeEnvironmentIDs"))
            {
                List<string> unsafeEnvList = defData.GetStringList("AllowedAlternativeEnvironmentIDs");
                if ( unsafeEnvList != null && unsafeEnvList.Count > 0 )
                {
                    for ( int index = 0; index < unsafeEnvList.Count; ++index )
                    {
                        if ( GameData.GetInstance().GetLevelByID( unsafeEnvList[index] ) != null )
                        {
                            allowedAltEnvIDs.Add( unsafeEnvList[index] );
                        }
                    }
                }
            }
            m_ChallengeDef.AllowedAltEnvironmentIDs = allowedAltEnvIDs;

            //CC Data Parsing
            if (defData.ContainsKey("CollectableTokens"))
            {
                var defCollectables = defData.GetGSData("CollectableTokens");
               
                if (defCollectables != null)
                {
                    if (defCollectables.ContainsKey("Type") && defCollectables.ContainsKey("Amount"))
                    {
                        var amountValue = defCollectables.GetInt("Amount");
                        if (amountValue != null)
                        {
                            m_ChallengeDef.CollectablesType = defCollectables.GetString("Type");
                            m_ChallengeDef.CollectablesTotal = (int) amountValue;
                            // Returning here skips the error log below; nothing else in the method
                            // follows it.
                            return;
                        }

                    }
                    // Reached when CollectableTokens lacks Type or Amount, or Amount reads as
                    // null. The collectable fields stay unset, so HasCollectables returns false.
                    Debug.LogError("Did not receive valid collectable tokens with periodic challenge: " + m_ChallengeDef.ChallengeName);
                }
            }
        }
    }

    /// <summary>
    /// Active is true only for the integer 1. Seed and ChallengeIndex default to 1, the rescan cost
    /// to 20 and video-ad rescans to 3.
    /// </summary>
    private void ParseState( GSData stateData )
    {
        if( stateData != null )
        {
            m_ChallengeState.Active = (stateData.GetInt( "Active" ) ?? 0) == 1;
            m_ChallengeState.WasAutoRestarted = stateData.GetBoolean( "WasAutoRestarted" ) ?? false;
            m_ChallengeState.StartDay = stateData.GetString("StartDay");

            double startDate = stateData.GetDouble( "StartDate" ) ?? default(double);
            // The value counts milliseconds from the Unix epoch, so 86,400,000 gives one day after
            // it; a missing value gives the epoch itself.
            m_ChallengeState.StartDate = new DateTime( 1970, 1, 1 ).AddMilliseconds( startDate );

            double endDate = stateData.GetDouble( "EndDate" ) ?? default(double);
            m_ChallengeState.EndDate = new DateTime( 1970, 1, 1 ).AddMilliseconds( endDate );

            m_ChallengeState.ChallengeIndex = stateData.GetInt( "ChallengeIndex" ) ?? 1;
            m_ChallengeState.Seed = stateData.GetInt( "Seed" ) ?? 1;

            m_ChallengeState.Environment = stateData.GetString( "Environment" );

            var history = stateData.GetStringList( "History" );
            // Inject the current leaderboardID into the array in case the participation pre-dated the history
            if( history.Count == 0 )
            {
                history.Add(stateData.GetString( "LeaderboardID" ));
            }
            m_ChallengeState.History = history;

            m_ChallengeState.LeaderboardID = stateData.GetString( "LeaderboardID" );

            m_ChallengeState.RescanOpponentCost = stateData.GetInt( "RescanOpponentListCost" ) ?? 20;
            m_ChallengeState.MaxVideoAdsRescansPerDay = stateData.GetInt( "MaxVideoAdsRescansPerDay" ) ?? 3;
        }
    }

    /// <summary>
    /// A missing knight object means the player's own knight at level 1. When the record asks for a
    /// fixed knight, each slot falls back to its own default weapon subtype.
    /// </summary>
    private void ParseKnight( GSData knightData )
    {
        if( knightData != null )
        {
            m_ChallengeKnight.UsePlayerKnight = knightData.GetBoolean( "UsePlayerKnight" ) ?? false;
            m_ChallengeKnight.Level = knightData.GetInt( "Level" ) ?? 1;

            // Quality and slot parsing can set the state's Active flag to false, so an invalid
            // loadout turns the challenge off.
            if( !m_ChallengeKnight.UsePlayerKnight )
            {
                m_ChallengeKnight.Livery = knightData.GetString( "Livery" );
                m_ChallengeKnight.Quality = ParseWeaponQuality( knightData.GetString( "Quality" ) );
                m_ChallengeKnight.GunSlot = ParseWeapon( knightData.GetString( "GunSlot" ), ItemSubType.Stubber );
                m_ChallengeKnight.CannonSlot = ParseWeapon( knightData.GetString( "CannonSlot" ), ItemSubType.ThermalCannon );
                m_ChallengeKnight.CarapaceSlot = ParseWeapon( knightData.GetString( "CarapaceSlot" ), ItemSubType.RocketLauncher );
                m_ChallengeKnight.MeleeSlot = ParseWeapon( knightData.GetString( "MeleeSlot" ), ItemSubType.Chainsword );
            }
        }
        else
        {
            m_ChallengeKnight.UsePlayerKnight = true;
            m_ChallengeKnight.Level = 1;
        }
    }

    /// <summary>
    /// Each Rewards entry is a list of values turned into strings one by one, so [x, 5] becomes
    /// ["x", "5"]. DailyParticipationRewards is parsed the same way only when that key exists;
    /// otherwise it stays as it was, which is null on a new object.
    /// </summary>
    private void ParseRewards( GSData rewardData )
    {
        if( rewardData != null )
        {
            GSData inner = rewardData.GetGSData("RewardData");
            // Tiers is stored as returned, and GetTopPlayersString indexes it directly.
            List<float> tiers = inner.GetFloatList( "Tiers" );
            m_ChallengeRewards.Tiers = tiers;

            List<List<string>> rewards = new List<List<string>>();
            var list = inner.GetObjectList("Rewards");
            foreach (var item in list)
            {
                List<object> argslist = item as List<object>;
                List<string> args = new List<string>();
                foreach (var arg in argslist)
                {
                    args.Add(arg.ToString());
                }
                rewards.Add(args);
            }
            m_ChallengeRewards.Rewards = rewards;

            if (rewardData.GetGSData("RewardData").ContainsKey("DailyParticipationRewards"))
            {
                List<List<string>> dailyParticipationRewards = new List<List<string>>();
                var dailyParticipationRewardsList = inner.GetObjectList("DailyParticipationRewards");
                foreach (var item in dailyParticipationRewardsList)
                {
                    List<object> argslist = item as List<object>;
                    List<string> args = new List<string>();
                    foreach (var arg in argslist)
                    {
                        args.Add(arg.ToString());
                    }
                    dailyParticipationRewards.Add(args);
                }
                m_ChallengeRewards.DailyParticipationRewards = dailyParticipationRewards;
            }
        }
    }


    /// <summary>
    /// Returns Masterwork and marks the challenge inactive when the text is empty or isn't an
    /// ItemQuality name. Enum.Parse here is case-sensitive and also accepts numeric strings.
    /// </summary>
    private ItemQuality ParseWeaponQuality( string strQuality )
    {
        ItemQuality itemQuality = ItemQuality.Masterwork;
        if( !string.IsNullOrEmpty( strQuality ) )
        {
            try
            {
                itemQuality = (ItemQuality)Enum.Parse(typeof(ItemQuality), strQuality);
            }
            catch
            {
                m_ChallengeState.Active = false;
            }
        }
        else
        {
            m_ChallengeState.Active = false;
        }
        return itemQuality;
    }

    /// <summary>
    /// Follows the same rule as ParseWeaponQuality: an empty or unknown name keeps the slot's
    /// default subtype and sets Active to false.
    /// </summary>
    private ItemSubType ParseWeapon( string wpnQualityString, ItemSubType defaultType )
    {
        ItemSubType itemSubType = defaultType;

        if( !string.IsNullOrEmpty( wpnQualityString ) )
        {
            try
            {
                itemSubType = (ItemSubType)Enum.Parse(typeof(ItemSubType), wpnQualityString);
            }
            catch
            {
                m_ChallengeState.Active = false;
                itemSubType = defaultType;
            }
        }
        else
        {
            m_ChallengeState.Active = false;
            itemSubType = defaultType;
        }
        return itemSubType;
    }

}
