/// <summary>
/// Holds one pending score post: its type, score, challenge ID, level and friends, the retry delay
/// and attempt count, and the callbacks for success or failure.
/// </summary>
internal class ScorePostData
{
	public string m_type;

	public float m_timeBeforeRetrying;

	public int m_postAttemptCount;

	public int m_score;

	public string m_strChallengeID;

	public int m_level;

	public System.Collections.Generic.List<BackEndFriend> m_backendFriends;

	public System.Action<int, int, int, System.Collections.Generic.List<float>> m_onScorePostedSuccess;

	public System.Action<string> m_onScorePostedFailed;

	public int m_pcIndex;

	public System.Action<int, int, int, int> m_onPCParticipationDataRequestAndScoreOptionallyPostedSuccess;
}
