/*
 * Test component whose public methods show the achievements, add 25 to one fixed counter
 * achievement, and reset all achievements through AchievementManager.
 */
using UnityEngine;
using UnityEngine.UI;
using GameSparks;

public class AchievementsTest : MonoBehaviour
{
	public void ShowAchievements()
	{
		AchievementManager.ShowAchievements();
	}
	
	public void UnlockAchievement()
	{
		Achievement_Counter cNewAchievement = AchievementManager.GetInstance().GetAchievement("Achievement_KillOrk1") as Achievement_Counter;
		cNewAchievement.Increment(25);
	}
	
	public void ResetAchievement()
	{
		AchievementManager.GetInstance().ResetAchievements();
	}
}
