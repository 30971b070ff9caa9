using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Campaign progress rules over GameData's chapters and levels. A level counts as unlocked when its
/// first challenge is, and as completed when that challenge has stars. Completing a level unlocks
/// the next one in its chapter and its other challenges; completing a chapter unlocks the next
/// chapter once the player has the stars and patrol medals it asks for (or has paid to skip them).
/// The state itself is kept by the challenges and chapters in the save game.
/// </summary>
public static class GameDataUnlocking
{
	/// <summary>
	/// Hard currency asked per missing star and per missing patrol medal to skip a chapter gate.
	/// </summary>
	private const int k_iHardCurrencyPerMissingStar = 5;
	private const int k_iHardCurrencyPerMissingPatrolMedal = 10;

	#region Levels
	public static bool GetLevelUnlocked(int levelIndex)
	{
		bool justUnlocked = false;
		return GetLevelUnlocked(levelIndex, ref justUnlocked);
	}

	/// <summary>
	/// justUnlocked tells whether the level is unlocked but not yet played.
	/// </summary>
	public static bool GetLevelUnlocked(int levelIndex, ref bool justUnlocked)
	{
		GameData gameData = GameData.GetInstance();
		justUnlocked = false;
		if (levelIndex < 0 || levelIndex >= gameData.GetNumLevels())
		{
			return false;
		}
		return gameData.GetLevel(levelIndex).GetUnlocked(ref justUnlocked);
	}

	public static bool GetLevelUnlocked(string levelID)
	{
		return GetLevelUnlocked(GameData.GetInstance().GetLevelIndexByID(levelID));
	}

	/// <summary>
	/// True when the challenge has been cleared with at least requiredStars stars.
	/// </summary>
	public static bool GetLevelCompleted(int levelIndex, int challengeIndex = 0, int requiredStars = 0)
	{
		GameData gameData = GameData.GetInstance();
		if (levelIndex < 0 || levelIndex >= gameData.GetNumLevels())
		{
			return false;
		}

		GameDataChallenge challenge = gameData.GetLevel(levelIndex).GetChallenge(challengeIndex);
		return challenge != null && challenge.GetBestStars() > 0 && challenge.GetBestStars() >= requiredStars;
	}

	public static bool GetLevelCompleted(string levelID, int challengeIndex = 0, int requiredStars = 0)
	{
		return GetLevelCompleted(GameData.GetInstance().GetLevelIndexByID(levelID), challengeIndex, requiredStars);
	}

	public static bool GetLevelEnabled(int levelIndex)
	{
		GameDataLevel level = GameData.GetInstance().GetLevel(levelIndex);
		return level != null && level.GetEnabled();
	}

	/// <summary>
	/// The unlocked campaign levels, prologue left out.
	/// </summary>
	public static List<GameDataLevel> GetUnlockedLevels()
	{
		List<GameDataLevel> levels = new List<GameDataLevel>();
		foreach (int levelIndex in GetStoryLevelIndices(1))
		{
			GameDataLevel level = GameData.GetInstance().GetLevel(levelIndex);
			if (level.GetUnlocked())
			{
				levels.Add(level);
			}
		}
		return levels;
	}

	public static string GetLevelIDFurthestCompleted()
	{
		string levelID = string.Empty;
		foreach (int levelIndex in GetStoryLevelIndices(0))
		{
			if (GetLevelCompleted(levelIndex))
			{
				levelID = GameData.GetInstance().GetLevel(levelIndex).GetID();
			}
		}
		return levelID;
	}

	public static string GetLevelIDFurthestUnlocked()
	{
		string levelID = string.Empty;
		foreach (int levelIndex in GetStoryLevelIndices(0))
		{
			if (GetLevelUnlocked(levelIndex))
			{
				levelID = GameData.GetInstance().GetLevel(levelIndex).GetID();
			}
		}
		return levelID;
	}

	/// <summary>
	/// -1 when the first level comes before the second in the campaign, 0 when they are the same,
	/// 1 when it comes after.
	/// </summary>
	public static int CheckWhichLevelIsFirst(string firstLevelID, string secondLevelID)
	{
		return GetStoryPosition(firstLevelID).CompareTo(GetStoryPosition(secondLevelID));
	}

	/// <summary>
	/// How far the level lies between the two others in campaign order: 0 at the first, 1 at the
	/// second, clamped.
	/// </summary>
	public static float GetDistanceOneLevelBetweenTwoOther(string levelID, string fromLevelID, string toLevelID)
	{
		float from = GetStoryPosition(fromLevelID);
		float to = GetStoryPosition(toLevelID);
		if (to == from)
		{
			return GetStoryPosition(levelID) >= to ? 1.0f : 0.0f;
		}
		return Mathf.Clamp01((GetStoryPosition(levelID) - from) / (to - from));
	}

	/// <summary>
	/// The campaign levels still to unlock before the level that unlocks multiplayer, that level
	/// included.
	/// </summary>
	public static int GetAmountOfLevelsLeftToUnlockBeforeMultiplayer()
	{
		GameData gameData = GameData.GetInstance();
		int unlockLevelIndex = gameData.GetFeatureUnlockAt(GameData.FeatureAccess.Multiplayer);
		int count = 0;
		foreach (int levelIndex in GetStoryLevelIndices(0))
		{
			if (!GetLevelUnlocked(levelIndex))
			{
				count++;
			}
			if (levelIndex == unlockLevelIndex)
			{
				break;
			}
		}
		return count;
	}
	#endregion

	#region Chapters
	/// <summary>
	/// A chapter is unlocked when its first level is. newlyUnlocked tells whether its unlock has
	/// still to be shown on the map.
	/// </summary>
	public static bool GetChapterUnlocked(int chapterIndex, ref bool newlyUnlocked)
	{
		GameData gameData = GameData.GetInstance();
		newlyUnlocked = false;
		if (chapterIndex < 0 || chapterIndex >= gameData.GetNumChapters())
		{
			return false;
		}

		GameDataChapter chapter = gameData.GetChapter(chapterIndex);
		if (chapter.GetNumLevels() == 0)
		{
			return false;
		}
		newlyUnlocked = chapter.GetNeedToPlayUnlockAnim();
		return GetLevelUnlocked(chapter.GetLevelIndex(0));
	}

	private static bool GetChapterUnlocked(int chapterIndex)
	{
		bool newlyUnlocked = false;
		return GetChapterUnlocked(chapterIndex, ref newlyUnlocked);
	}

	/// <summary>
	/// Unlocks the chapter's first level. A chapter unlocked for the first time plays its unlock
	/// animation on the map. The forge level, which follows the chapters unlocked, is set again
	/// (GameData unlocks chapter 0 on every load).
	/// </summary>
	public static void UnlockChapter(int chapterIndex)
	{
		GameData gameData = GameData.GetInstance();
		if (chapterIndex >= 0 && chapterIndex < gameData.GetNumChapters() && !GetChapterUnlocked(chapterIndex)
			&& gameData.GetChapter(chapterIndex).GetNumLevels() > 0)
		{
			GameDataChapter chapter = gameData.GetChapter(chapterIndex);
			gameData.GetLevel(chapter.GetLevelIndex(0)).UnlockChallenge(0);
			chapter.SetNeedToPlayUnlockAnim(true);
			gameData.RequestSaveGame();
		}
		gameData.GetCraftingData().SetUpCraftingLevel();
	}

	/// <summary>
	/// True when every level of the chapter has the challenge completed. There is nothing to
	/// complete before the first chapter.
	/// </summary>
	public static bool GetAllChapterLevelsCompleted(int chapterIndex, int challengeIndex = 0)
	{
		GameData gameData = GameData.GetInstance();
		if (chapterIndex < 0)
		{
			return true;
		}
		if (chapterIndex >= gameData.GetNumChapters())
		{
			return false;
		}

		GameDataChapter chapter = gameData.GetChapter(chapterIndex);
		for (int i = 0; i < chapter.GetNumLevels(); i++)
		{
			if (!GetLevelCompleted(chapter.GetLevelIndex(i), challengeIndex))
			{
				return false;
			}
		}
		return true;
	}

	public static bool AreAllStoryMissionsCleared(int chapterIndex)
	{
		return GetAllChapterLevelsCompleted(chapterIndex, 0);
	}

	/// <summary>
	/// The first chapter that is not unlocked, or the number of chapters when all are.
	/// </summary>
	public static int GetNextLockedChapter()
	{
		int numChapters = GameData.GetInstance().GetNumChapters();
		for (int i = 0; i < numChapters; i++)
		{
			if (!GetChapterUnlocked(i))
			{
				return i;
			}
		}
		return numChapters;
	}

	public static int GetNumChaptersUnlocked()
	{
		int count = 0;
		for (int i = 0; i < GameData.GetInstance().GetNumChapters(); i++)
		{
			if (GetChapterUnlocked(i))
			{
				count++;
			}
		}
		return count;
	}

	public static int GetChapterIndexFurthestUnlocked()
	{
		int furthest = -1;
		for (int i = 0; i < GameData.GetInstance().GetNumChapters(); i++)
		{
			if (GetChapterUnlocked(i))
			{
				furthest = i;
			}
		}
		return furthest;
	}

	public static int GetStarsRequiredForChapter(int chapterIndex)
	{
		return GameData.GetInstance().GetChapter(chapterIndex).GetStarsRequired();
	}

	public static int GetPatrolMedalsRequiredForChapter(int chapterIndex)
	{
		return GameData.GetInstance().GetChapter(chapterIndex).GetPatrolMedalsRequired();
	}

	/// <summary>
	/// The hard currency that skips the chapter gate, priced by the stars and patrol medals still
	/// missing.
	/// </summary>
	public static int GetCurrencyRequiredForChapter(int chapterIndex)
	{
		int missingStars = Mathf.Max(0, GetStarsRequiredForChapter(chapterIndex) - GetCurrentTotalStars());
		int missingMedals = Mathf.Max(0, GetPatrolMedalsRequiredForChapter(chapterIndex) - GetPatrolMedalCount());
		return missingStars * k_iHardCurrencyPerMissingStar + missingMedals * k_iHardCurrencyPerMissingPatrolMedal;
	}
	#endregion

	#region Stars and medals
	/// <summary>
	/// Stars earned over the campaign chapters (the developer menu can set a fake count).
	/// </summary>
	public static int GetCurrentTotalStars()
	{
		GameDataPlayer player = GameData.GetInstance().GetPlayerData();
		if (player.GetUseFakeMedalCount())
		{
			return player.GetFakeCampaignMedalCount();
		}

		int stars = 0;
		foreach (int levelIndex in GetStoryLevelIndices(0))
		{
			stars += GameData.GetInstance().GetLevel(levelIndex).GetCurrentStars();
		}
		return stars;
	}

	public static int GetMaxPossibleStars()
	{
		int stars = 0;
		foreach (int levelIndex in GetStoryLevelIndices(0))
		{
			stars += GameData.GetInstance().GetLevel(levelIndex).GetMaxPossibleStars();
		}
		return stars;
	}

	public static int GetPatrolMedalCount()
	{
		return GameData.GetInstance().GetPlayerData().GetNumPatrolMedals();
	}

	/// <summary>
	/// The first stars on a level's story challenge kick off the unlocking that follows from it.
	/// </summary>
	public static void OnStarsEarned(GameDataChallenge challenge, int previousStars, int stars)
	{
		if (previousStars == 0 && stars > 0 && challenge.GetLevel().GetChallenge(0) == challenge)
		{
			UpdateChapterAndLevelUnlocking();
		}
		GameData.GetInstance().RequestSaveGame();
	}
	#endregion

	#region Unlocking
	/// <summary>
	/// Walks the campaign in order: a completed level unlocks the next level of its chapter and its
	/// own other challenges; a completed chapter unlocks the next one when its star and patrol medal
	/// requirements are met. Patrols follow their feature unlock.
	/// </summary>
	public static void UpdateChapterAndLevelUnlocking()
	{
		GameData gameData = GameData.GetInstance();
		for (int c = 0; c < gameData.GetNumChapters(); c++)
		{
			if (!GetChapterUnlocked(c))
			{
				continue;
			}

			GameDataChapter chapter = gameData.GetChapter(c);
			for (int i = 0; i < chapter.GetNumLevels() - 1; i++)
			{
				if (GetLevelCompleted(chapter.GetLevelIndex(i)))
				{
					GameDataLevel nextLevel = gameData.GetLevel(chapter.GetLevelIndex(i + 1));
					if (nextLevel != null && !nextLevel.GetUnlocked())
					{
						nextLevel.UnlockChallenge(0);
					}
				}
			}

			int nextChapter = c + 1;
			if (nextChapter < gameData.GetNumChapters() && !GetChapterUnlocked(nextChapter) && GetAllChapterLevelsCompleted(c)
				&& GetCurrentTotalStars() >= GetStarsRequiredForChapter(nextChapter)
				&& GetPatrolMedalCount() >= GetPatrolMedalsRequiredForChapter(nextChapter))
			{
				UnlockChapter(nextChapter);
			}
		}

		UpdateChallengeUnlocking();
		UpdatePatrolUnlocking();
		gameData.RequestSaveGame();
	}

	/// <summary>
	/// Every challenge of a level whose story challenge has been completed is unlocked.
	/// </summary>
	public static void UpdateChallengeUnlocking()
	{
		GameData gameData = GameData.GetInstance();
		for (int levelIndex = 0; levelIndex < gameData.GetNumLevels(); levelIndex++)
		{
			GameDataLevel level = gameData.GetLevel(levelIndex);
			if (!GetLevelCompleted(levelIndex))
			{
				continue;
			}

			for (int i = 1; i < level.GetChallenges().Count; i++)
			{
				if (!level.GetChallenge(i).GetUnlocked())
				{
					level.UnlockChallenge(i);
				}
			}
		}
	}

	/// <summary>
	/// Once patrols are a feature the player has, every patrol is unlocked.
	/// </summary>
	public static void UpdatePatrolUnlocking()
	{
		GameData gameData = GameData.GetInstance();
		if (!gameData.IsFeatureUnlocked(GameData.FeatureAccess.Patrols))
		{
			return;
		}

		GameDataChapter patrols = gameData.GetPatrols();
		for (int i = 0; i < patrols.GetNumLevels(); i++)
		{
			GameDataLevel level = gameData.GetLevel(patrols.GetLevelIndex(i));
			if (level != null && !level.GetUnlocked())
			{
				level.UnlockChallenge(0);
			}
		}
	}

	public static void UnlockAllMissions()
	{
		GameData gameData = GameData.GetInstance();
		for (int c = 0; c < gameData.GetNumChapters(); c++)
		{
			UnlockChapter(c);
		}
		for (int levelIndex = 0; levelIndex < gameData.GetNumLevels(); levelIndex++)
		{
			if (!gameData.GetLevel(levelIndex).GetUnlocked())
			{
				gameData.GetLevel(levelIndex).UnlockChallenge(0);
			}
		}
		gameData.RequestSaveGame();
	}

	public static void UnlockAllChallenges()
	{
		GameData gameData = GameData.GetInstance();
		UnlockAllMissions();
		for (int levelIndex = 0; levelIndex < gameData.GetNumLevels(); levelIndex++)
		{
			GameDataLevel level = gameData.GetLevel(levelIndex);
			for (int i = 0; i < level.GetChallenges().Count; i++)
			{
				if (!level.GetChallenge(i).GetUnlocked())
				{
					level.UnlockChallenge(i);
				}
			}
		}
	}

	/// <summary>
	/// Unlocks the first count campaign levels in order; with unlockChapters their chapters are
	/// unlocked too.
	/// </summary>
	public static void UnlockMissionsInOrder(int count, bool unlockChapters)
	{
		GameData gameData = GameData.GetInstance();
		List<int> levelIndices = GetStoryLevelIndices(0);
		for (int i = 0; i < count && i < levelIndices.Count; i++)
		{
			GameDataLevel level = gameData.GetLevel(levelIndices[i]);
			if (unlockChapters)
			{
				UnlockChapter(gameData.GetChapterIndexFromLevel(levelIndices[i]));
			}
			if (!level.GetUnlocked())
			{
				level.UnlockChallenge(0);
			}
		}
		gameData.RequestSaveGame();
	}

	/// <summary>
	/// Clears the challenge as if it had been played (developer fake missions).
	/// </summary>
	public static void ApplyFakeMissionResults(int levelIndex, int challengeIndex)
	{
		GameDataLevel level = GameData.GetInstance().GetLevel(levelIndex);
		if (level != null && level.GetChallenge(challengeIndex) != null)
		{
			level.ClearChallenge(challengeIndex);
			UpdateChapterAndLevelUnlocking();
		}
	}

	public static bool IsFullCraftingAvailable()
	{
		return GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.FullCrafting);
	}
	#endregion

	/// <summary>
	/// Level indices of the campaign chapters in play order, starting at the given chapter.
	/// </summary>
	private static List<int> GetStoryLevelIndices(int firstChapter)
	{
		GameData gameData = GameData.GetInstance();
		List<int> indices = new List<int>();
		for (int c = firstChapter; c < gameData.GetNumChapters(); c++)
		{
			GameDataChapter chapter = gameData.GetChapter(c);
			for (int i = 0; i < chapter.GetNumLevels(); i++)
			{
				if (chapter.GetLevelIndex(i) >= 0)
				{
					indices.Add(chapter.GetLevelIndex(i));
				}
			}
		}
		return indices;
	}

	private static int GetStoryPosition(string levelID)
	{
		return GetStoryLevelIndices(0).IndexOf(GameData.GetInstance().GetLevelIndexByID(levelID));
	}
}
