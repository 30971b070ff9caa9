/*
 * Holds a Valour crate's reward ID, seed and cost list. SetSeed compares a new seed with the last
 * one saved in player data and, when they differ, raises the multiplayer reset flag that
 * SupplyRun.CanReset reads. It then stores the seed both here and in player data.
 */
using UnityEngine;
using System.Collections.Generic;

public class ValourCrateData
{
    private int rewardSeed = 0;
    private string rewardID = string.Empty;
    private List<int> crateCostList = new List<int>();

    public ValourCrateData(string gsRewardID, List<int> gsCrateCostList)
    {
        rewardID = gsRewardID;
        // Stores a reference to the caller's list.
        crateCostList = gsCrateCostList;
    }

    public void SetSeed(int seed)
    {
        if(GameData.GetInstance().GetPlayerData().GetLastValourCrateSeed() != seed)
        {
            GameDataMultiplayer multiplayerData = GameData.GetInstance().GetMultiplayerData();
            if (multiplayerData != null)
            {
                multiplayerData.SetFlagNeedToResetValourCrate(true);
            }
        }

        rewardSeed = seed;
        GameData.GetInstance().GetPlayerData().SetLastValourCrateSeed(rewardSeed);
    }

    public string GetRewardID()
    {
        return rewardID;
    }

    public int GetRewardSeed()
    {
        return rewardSeed;
    }

    public List<int> GetCosts()
    {
        return crateCostList;
    }
}
