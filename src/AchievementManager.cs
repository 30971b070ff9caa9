using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// The game's achievements, read from the AchievementData resource. Game events are counted
/// towards the achievements that name them; an unlock is shown as a notification, kept in the save
/// game and reported to Google Play Games when the player is signed in.
/// </summary>
public class AchievementManager
{
	private static AchievementManager s_instance = null;

	private List<Achievement> m_achievements = new List<Achievement>();
	private Dictionary<Achievement, string> m_events = new Dictionary<Achievement, string>();
	private Dictionary<Achievement, string> m_filters = new Dictionary<Achievement, string>();
	private List<Achievement> m_unlocksToDisplay = new List<Achievement>();
	private bool m_synchronisationRequired = false;

	/// <summary>
	/// Set when a report could not be sent, so the next synchronisation sends everything.
	/// </summary>
	public bool PendingOnlineNotifications;

	public static AchievementManager GetInstance()
	{
		if (s_instance == null)
		{
			s_instance = new AchievementManager();
		}
		return s_instance;
	}

	public List<Achievement> Achievements
	{
		get { return m_achievements; }
	}

	public void Init()
	{
		m_achievements.Clear();
		m_events.Clear();
		m_filters.Clear();

		TextAsset asset = Resources.Load("AchievementData") as TextAsset;
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(asset.text);
		foreach (XmlElement xml in doc.SelectNodes("Achievements/Achievement"))
		{
			Achievement_Counter achievement = new Achievement_Counter(
				XmlUtil.GetString(xml, "ID", string.Empty),
				XmlUtil.GetString(xml, "Name", string.Empty),
				XmlUtil.GetString(xml, "Desc", string.Empty),
				XmlUtil.GetString(xml, "Unlock", string.Empty),
				XmlUtil.GetInt(xml, "Value", 1),
				XmlUtil.GetBool(xml, "Visible", true),
				XmlUtil.GetInt(xml, "Target", 1));
			m_achievements.Add(achievement);
			m_events[achievement] = XmlUtil.GetString(xml, "Event", string.Empty);
			m_filters[achievement] = XmlUtil.GetString(xml, "Filter", string.Empty);
			Achievement.AchievementMapping[achievement.GameID] = XmlUtil.GetString(xml, "PlayID", string.Empty);
		}

		GameData.GetInstance().RegisterSaveGameHandlers(Load, Save);
	}

	public Achievement GetAchievement(string gameID)
	{
		return m_achievements.Find(x => x.GameID == gameID);
	}

	public void ResetAchievements()
	{
		foreach (Achievement achievement in m_achievements)
		{
			achievement.Reset();
		}
		m_unlocksToDisplay.Clear();
		// GameData's reset drops every save handler, so they are registered again.
		GameData.GetInstance().RegisterSaveGameHandlers(Load, Save);
		FlagSynchronisationRequired();
	}

	#region Game events
	public void OnPrologueCompleted()					{ Count("PrologueCompleted", string.Empty, 1); }
	public void OnMissionCompleted(EChallengeType type)	{ Count("MissionCompleted", type.ToString(), 1); }
	public void OnMassacre()							{ Count("Massacre", string.Empty, 1); }
	public void OnQuestCompleted()						{ Count("QuestCompleted", string.Empty, 1); }
	public void OnItemEquipped(InventoryItem item)		{ Count("ItemEquipped", item.GetQuality().ToString(), 1); }
	public void OnItemCrafted(bool higherQuality)		{ Count("ItemCrafted", higherQuality ? "HigherQuality" : string.Empty, 1); }
	public void OnCombo(int multiplier)					{ Reach("Combo", string.Empty, multiplier); }
	public void OnNewLevelReached(int level)			{ Reach("LevelReached", string.Empty, level); }
	public void OnBattleCannonBlastKills(int kills)		{ Reach("BattleCannonBlastKills", string.Empty, kills); }

	public void OnAttackableKilled(AttackInfo atk, AttackableObject killed)
	{
		if (atk.Source == AttackSource.Player)
		{
			Count("Kill", atk.Type.ToString(), 1);
		}
	}

	/// <summary>
	/// Kill achievements follow the kill stats: each counts the stats that name both its filter and
	/// "Kill". totalKills is the sum of every kill stat.
	/// </summary>
	public void UpdateKillsAchievements(SortedDictionary<string, double> stats, out int totalKills)
	{
		totalKills = 0;
		foreach (KeyValuePair<string, double> stat in stats)
		{
			if (stat.Key.Contains("Kill"))
			{
				totalKills += (int)stat.Value;
			}
		}

		foreach (Achievement achievement in m_achievements)
		{
			if (m_events[achievement] != "Kills")
			{
				continue;
			}

			int kills = 0;
			foreach (KeyValuePair<string, double> stat in stats)
			{
				if (stat.Key.Contains("Kill") && stat.Key.Contains(m_filters[achievement]))
				{
					kills += (int)stat.Value;
				}
			}
			Advance(achievement, kills - ((Achievement_Counter)achievement).Count);
		}
	}

	/// <summary>
	/// Adds to the achievements for the event whose filter is empty or matches.
	/// </summary>
	private void Count(string eventName, string filter, int amount)
	{
		foreach (Achievement achievement in m_achievements)
		{
			if (m_events[achievement] == eventName && (m_filters[achievement] == string.Empty || m_filters[achievement] == filter))
			{
				Advance(achievement, amount);
			}
		}
	}

	/// <summary>
	/// Raises the achievements for the event to at least the value reached.
	/// </summary>
	private void Reach(string eventName, string filter, int value)
	{
		foreach (Achievement achievement in m_achievements)
		{
			if (m_events[achievement] == eventName && (m_filters[achievement] == string.Empty || m_filters[achievement] == filter))
			{
				Advance(achievement, value - ((Achievement_Counter)achievement).Count);
			}
		}
	}

	private void Advance(Achievement achievement, int amount)
	{
		if (achievement.IsUnlocked || amount <= 0)
		{
			return;
		}

		((Achievement_Counter)achievement).Increment(amount);
		if (achievement.IsUnlocked)
		{
			m_unlocksToDisplay.Add(achievement);
			PTUINotification notification = PTUINotificationManager.GetListedNotification("UIAchievementNotification");
			PTUINotificationManager.QueueEntry(new UIAchievementNotificationData(notification, achievement));
		}
	}
	#endregion

	#region Display and synchronisation
	/// <summary>
	/// The unlock whose notification is showing: the oldest not yet marked as displayed.
	/// </summary>
	public Achievement GetDisplayedAchievementUnlock()
	{
		Achievement achievement = m_unlocksToDisplay.Count > 0 ? m_unlocksToDisplay[0] : null;
		if (achievement != null)
		{
			m_unlocksToDisplay.RemoveAt(0);
		}
		return achievement;
	}

	public void FlagSynchronisationRequired()
	{
		m_synchronisationRequired = true;
		GameData.GetInstance().RequestSaveGame();
	}

	/// <summary>
	/// Reports what changed (everything, after a failed report) once the player is signed in.
	/// </summary>
	public void SynchroniseOnlineIfRequired()
	{
		if ((!m_synchronisationRequired && !PendingOnlineNotifications) || !PTGPGServicesManager.GetInstance().IsAuthenticated())
		{
			return;
		}

		bool reportAll = PendingOnlineNotifications;
		PendingOnlineNotifications = false;
		m_synchronisationRequired = false;
		foreach (Achievement achievement in m_achievements)
		{
			achievement.ReportUnlockedAchievementOnline(reportAll);
		}
	}

	/// <summary>
	/// Google Play Games' achievements list.
	/// </summary>
	public static void ShowAchievements()
	{
		PTGPGServicesManager.GetInstance().ShowAchievementsUI();
	}
	#endregion

	public void Load(RenleRen kvs)
	{
		m_unlocksToDisplay.Clear();
		foreach (Achievement achievement in m_achievements)
		{
			achievement.Load(kvs);
		}
	}

	public void Save(RenleRen kvs)
	{
		foreach (Achievement achievement in m_achievements)
		{
			achievement.Save(kvs);
		}
	}
}
