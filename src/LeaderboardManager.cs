/// <summary>
/// The game's leaderboards on Google Play Games: scores go there while the player is signed in.
/// </summary>
public class LeaderboardManager
{
	private static LeaderboardManager s_instance = null;

	public static LeaderboardManager GetInstance()
	{
		if (s_instance == null)
		{
			s_instance = new LeaderboardManager();
		}
		return s_instance;
	}

	/// <summary>
	/// Nothing to set up: Google Play Games keeps the leaderboards.
	/// </summary>
	public void Init()
	{
	}

	public void SubmitScore(string leaderboardID, long score)
	{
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
