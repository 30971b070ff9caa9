/*
 * LeaderboardUser holds one leaderboard entry, starting from placeholders ("NULL" uid, "UNKNOWN"
 * name, level 1). LeaderboardsTest has public methods that submit a fixed score of 100 to
 * "Leaderboard_TotalKills" and call LeaderboardManager.ShowLeaderboards.
 */
using UnityEngine;

public class LeaderboardUser 
{	
	public long iRank = 0;	
	
	public long iScore = 0;
	
	public int iGearRating = 0;
	
	public bool bIsLocalPlayer = false;
	
	public bool bIsFriend = false;
	
	public int iDefaultAvatar = 0;
	
	public Texture2D texAvatar = null;
	
	public string strUID = "NULL";
	
	public string strDisplayName = "UNKNOWN";	
	
	public int iLevel = 1;
	
	
	public string strFacebookID = string.Empty;
	
	public string strGameCenterID = string.Empty;
}

public class LeaderboardsTest : MonoBehaviour 
{
    // Use this for initialization
    void Start () 
	{
	}	
	
	public void SubmitTestScore()
    {
		LeaderboardManager.GetInstance().SubmitScore("Leaderboard_TotalKills", 100);
	}
	
	public void ShowLeaderboards()
    {
		LeaderboardManager.ShowLeaderboards();
	}
}
