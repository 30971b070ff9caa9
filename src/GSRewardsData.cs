/*
 * Carries one reward record as a value type that counts as equal by its server reward UID alone,
 * and turns its timestamp reference into an integer seed.
 */
using System.Collections.Generic;

public struct GSRewardsData : System.IEquatable<GSRewardsData> {
    public string ServerRewardUID;
    public string PlayerID;
    public string RewardTimeStampRef;
    public string RewardSource;

    public string MessageString;
    public string ChallengeName;
    public List<string> RewardIDs;

    public int PlayerRankTierAchieved;
    public int PlayerLBRank;
    public int NumParticipants;
    public int PlayerScore;
    public string BestPlayerName;
    public int BestPlayerScore;
    public bool isFromPeriodicChallenge;
    /// <summary>
    /// Only ServerRewardUID is compared, so two records with different rewards but the same UID
    /// count as equal.
    /// </summary>
    public bool Equals(GSRewardsData other) {
        return this.ServerRewardUID == other.ServerRewardUID;
    }

    
    public int GetItemGenerationSeed() {
        int parseResult;
        // For "abc_123" the second underscore-separated piece, 123, is the seed; "x_y" fails here
        // and again on the whole string, giving -1.
        if (this.RewardTimeStampRef.Contains("_") && int.TryParse(this.RewardTimeStampRef.Split(new char[1] { '_' })[1], out parseResult))
        {
            return parseResult;
        }
        else if (int.TryParse(this.RewardTimeStampRef, out parseResult))
        {
            return parseResult;
        }
        return -1;
    }
}
