using System.Collections.Generic;

/// <summary>
/// The game's leaderboards on Google Play Games. Each leaderboard keeps the best score submitted
/// this session; scores go to Google Play Games while the player is signed in.
/// </summary>
public class LeaderboardManager
{
	private static LeaderboardManager s_instance = null;

	private Dictionary<string, long> m_bestScores = new Dictionary<string, long>();

	public static LeaderboardManager GetInstance()
	{
		if (s_instance == null)
		{
			s_instance = new LeaderboardManager();
		}
		return s_instance;
	}

	public void Init()
	{
		m_bestScores.Clear();
	}

	/// <summary>
	/// Only a score above the best one submitted is sent.
	/// </summary>
	public void SubmitScore(string leaderboardID, long score)
	{
		long best;
		if (m_bestScores.TryGetValue(leaderboardID, out best) && score <= best)
		{
			return;
		}

		m_bestScores[leaderboardID] = score;
		PTGPGServicesManager.GetInstance().SubmitScore(leaderboardID, score);
	}

	public static void ShowLeaderboards()
	{
		PTGPGServicesManager gpgs = PTGPGServicesManager.GetInstance();
		if (gpgs.IsAuthenticated())
		{
			gpgs.ShowLeaderboardUI();
		}
		else
		{
			gpgs.Authenticate(false);
		}
	}
}
