/*
 * Holds inspector-editable settings: whether achievement updates are republished even when in
 * sync, a notification delay in seconds, a target achievement name and the notification text.
 */
using UnityEngine;
using Facebook.MiniJSON;

using Facebook.Unity;

public class PTFacebookSimulatorControls : MonoBehaviour
{
	[Tooltip("Always publish achievement updates even if in sync")]
	public bool AlwaysPublishAchievementUpdates;
	[Tooltip("Duration of time to wait until the Notification message is sent to user")]
	public int NotificationDelayInSeconds;
	[Tooltip("Target Achievement")]
	public string TargetAchievement = "Achievement_KillOrk1";
	[Tooltip("Notification message to send to user")]
	public string NotificationMessage = "This is a test notification";
}
