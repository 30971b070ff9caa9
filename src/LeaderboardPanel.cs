using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A leaderboard of the backend: rank, name and score of its top entries, one entry a line.
/// Tapping an entry downloads that player's knight profile and, once it is in, opens it.
/// </summary>
public class LeaderboardPanel : MonoBehaviour
{
	private const int k_maxEntries = 9;

	[SerializeField]
	private DrateLinMeshPro m_ranks;

	[SerializeField]
	private DrateLinMeshPro m_names;

	[SerializeField]
	private DrateLinMeshPro m_scores;

	/// <summary>
	/// Shown while there are no entries to show.
	/// </summary>
	[SerializeField]
	private GameObject m_noEntries;

	[SerializeField]
	private PTUIDialogDefinition m_profileErrorDialogDef;

	private List<LeaderboardUser> m_entries = new List<LeaderboardUser>();
	private bool m_knightProfileRequested = false;

	/// <summary>
	/// Requests the entries of the leaderboard (its id, and the partition for a periodic
	/// challenge) when asked to now; they show when the backend answers.
	/// </summary>
	public void Refresh(string leaderboardID, string partitionName, string partitionKey, LeaderboardView view, bool requestDataNow)
	{
		if (requestDataNow)
		{
			BackEnd.GetInstance().RequestLeaderboardData(leaderboardID, partitionName, partitionKey, k_maxEntries, view, OnLeaderboardDataReceived);
		}
	}

	/// <summary>
	/// Clears the entries shown.
	/// </summary>
	public void Reset()
	{
		ShowEntries(new List<LeaderboardUser>());
	}

	private void OnLeaderboardDataReceived(List<LeaderboardUser> users)
	{
		ShowEntries(users ?? new List<LeaderboardUser>());
	}

	private void ShowEntries(List<LeaderboardUser> users)
	{
		m_entries = users;

		string ranks = string.Empty;
		string names = string.Empty;
		string scores = string.Empty;
		for (int i = 0; i < m_entries.Count; i++)
		{
			string separator = (i > 0) ? "\n" : string.Empty;
			ranks += separator + m_entries[i].iRank;
			names += separator + m_entries[i].strDisplayName;
			scores += separator + m_entries[i].iScore.ToString("n0");
		}

		m_ranks.text = ranks;
		m_names.text = names;
		m_scores.text = scores;
		m_noEntries.SetActive(m_entries.Count == 0);
	}

	/// <summary>
	/// Button handler of the entry at this index (from the top).
	/// </summary>
	public void OnEntryTapped(int index)
	{
		if (index < 0 || index >= m_entries.Count)
		{
			return;
		}

		BackEnd.GetInstance().ClearDownloadedKnightProfile();
		BackEnd.GetInstance().RequestKnightProfile(m_entries[index].strUID, null);
		m_knightProfileRequested = true;
	}

	/// <summary>
	/// Polled while the screen showing the panel is active.
	/// </summary>
	public void ProcessKnightProfileRequests()
	{
		if (!m_knightProfileRequested)
		{
			return;
		}

		KnightProfileState state = BackEnd.GetInstance().GetDownloadedKnightProfileState();
		if (state == KnightProfileState.Success)
		{
			UIScreen_KnightProfile.SetKnightProfile(BackEnd.GetInstance().GetDownloadedKnightProfile());
			UIActions.GetInstance().GoToScreen("KnightProfile");
			m_knightProfileRequested = false;
			BackEnd.GetInstance().ClearDownloadedKnightProfile();
		}
		else if (state == KnightProfileState.Failure)
		{
			UIActions.GetInstance().RequestDialog(m_profileErrorDialogDef);
			m_knightProfileRequested = false;
			BackEnd.GetInstance().ClearDownloadedKnightProfile();
		}
	}
}
