/*
 * Draws a live back-end status panel into a TextMeshPro label every frame while the static
 * ShowBackEndDebug switch is on, and hides the label while it is off. Each Update empties one
 * reused StringBuilder and rebuilds the whole text from singletons: login details, version
 * numbers, device UTC time, server settings versions, notification registration, patrol seed and
 * the friends list. Labels are written in white and values in yellow, green or red, using
 * rich-text color tags held in fields.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;

public class BackEndDebug : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI m_label;

	/// <summary>
	/// Rich-text color tags that each line puts before its text, so each color runs until the next
	/// tag.
	/// </summary>
	private string white = "<#ffffff>";

	private string yellow = "<#ffff00>";

	private string green = "<#40ff40>";

	private string red = "<#ff4040>";

	/// <summary>
	/// Reused on every frame so that rebuilding the text does not allocate a new builder each time.
	/// </summary>
	private StringBuilder m_stringBuilder = new StringBuilder();

	/// <summary>
	/// Static, so one switch drives every BackEndDebug instance and can be set without a reference
	/// to any of them.
	/// </summary>
	private static bool m_showBackEndDebug;

	public static bool ShowBackEndDebug
	{
		get
		{
			return m_showBackEndDebug;
		}
		set
		{
			m_showBackEndDebug = value;
		}
	}

	/// <summary>
	/// Starts hidden and empty, so nothing is shown until Update finds the switch on.
	/// </summary>
	private void Awake()
	{
		m_label.text = string.Empty;
		m_label.enabled = false;
	}

	private void Update()
	{
		// With the switch off, the label is disabled and none of the singletons below are queried.
		if (!ShowBackEndDebug)
		{
			m_label.enabled = false;
			return;
		}
		string empty = string.Empty;
		string empty2 = string.Empty;
		string empty3 = string.Empty;
		string empty4 = string.Empty;
		string text = GSManager.ActivationStatus.ToString();
		string empty5 = string.Empty;
		PTVersionNumber gamesparksRequiredClientVersion = ServerSettingsInterface.GetInstance().GetGamesparksRequiredClientVersion();
		PTVersionNumber gamesparksServerVersion = ServerSettingsInterface.GetInstance().GetGamesparksServerVersion();
		PTVersionNumber currentVersionNumber = PTVersionNumber.GetCurrentVersionNumber();
		PTVersionNumber versionNumber = ServerSettingsInterface.GetInstance().GetVersionNumber("LatestVersion", new PTVersionNumber(0, 0, 0, 0, false));
		// Setting Length to zero empties the reused builder without allocating a new one.
		m_stringBuilder.Length = 0;
		if (GSManager.ActivationStatus == GameSparksActivationStatus.Active)
		{
			// Fills the strings by position: user ID, logged-in state, availability, display name
			// and login type, in the order they are used below.
			BackEnd.GetInstance().TestGetGSDetails(ref empty, ref empty3, ref empty4, ref empty2, ref empty5);
			m_stringBuilder.AppendFormat("{0}UserID: {1}{2}\n", white, yellow, empty);
			m_stringBuilder.AppendFormat("{0}Display Name: {1}{2}\n", white, yellow, empty2);
			m_stringBuilder.AppendFormat("{0}PTMultiPlatformFacebook.IsFBPluginLoggedIn: {1}{2}\n", white, yellow, PTMultiPlatformFacebook.IsFBPluginLoggedIn);
			m_stringBuilder.AppendFormat("{0}GPGS.IsAuthenticated: {1}{2}\n", white, yellow, PTGPGServicesManager.GetInstance().IsAuthenticated());
			if (BackEnd.GetInstance().IsGameSparksLoggedIn)
			{
				// Green when the build's preview flag is set, red otherwise; this colors the
				// server's preview setting shown in brackets.
				string text2 = ((!GameSparksSettings.PreviewBuild) ? red : green);
				string empty6 = string.Empty;
				empty6 = PTServerSettings.MasterGameSparksUsePreview.ToString();
				m_stringBuilder.AppendFormat("{0}Logged In: {1}{2} {3}({4})\n", white, green, empty3, text2, empty6);
				m_stringBuilder.AppendFormat("{0}Login Type: {1}{2}\n", white, yellow, empty5);
			}
			else
			{
				// The availability value is compared in lowercase, so "True" and "true" both turn
				// it green.
				m_stringBuilder.AppendFormat("{0}Available: {1}{2}, {3}Logged In: {4}{5}\n", white, empty4.ToLower().Equals("true") ? green : red, empty4, white, red, empty3);
				m_stringBuilder.AppendFormat("{0}Prev Login: {1}{2}\n", white, yellow, empty5);
			}
			m_stringBuilder.AppendFormat("{0}Activation Status: {1}{2}\n", white, yellow, text);
		}
		else
		{
			m_stringBuilder.AppendFormat("{0}GameSparks Not Active\n", red);
			m_stringBuilder.AppendFormat("{0}Reason: {1}{2}\n", white, red, GSManager.ActivationStatus);
		}
		m_stringBuilder.AppendFormat("\n");
		m_stringBuilder.AppendFormat("{0}Versions:{1} Client: {2}, RequiredClient: {3}, Server: {4}, LatestClient: {5}\n", white, yellow, currentVersionNumber.ToString(), gamesparksRequiredClientVersion.ToString(), gamesparksServerVersion.ToString(), versionNumber.ToString());
		m_stringBuilder.AppendFormat("{0}PTAntiCheatTime: {1}{2}\n", white, yellow, PTAntiCheatTime.GetDeviceDateTimeUTC());
		m_stringBuilder.AppendFormat("{0}ServerSettings: {1}Cached: {2}, Server: {3}, {4}{5}\n", white, yellow, ServerSettingsInterface.GetInstance().GetServerSettingsVersionLocal(), ServerSettingsInterface.GetInstance().GetServerSettingsVersionServer(), white, ServerSettingsInterface.GetInstance().GetCheckStatus());
		// This line and the next append one shared output line; only the second ends with a
		// newline.
		m_stringBuilder.AppendFormat("{0}Notifs Enabled, Remote: {1}", white, PTNotifications.GetInstance().IsRegisteredForRemoteNotifications() ? (green + "Yay!") : (red + "Nope!"));
		m_stringBuilder.AppendFormat("{0}, Local : {1}\n", white, PTNotifications.GetInstance().IsRegisteredForLocalNotifications() ? (green + "Yay!") : (red + "Nope!"));
		m_stringBuilder.AppendFormat("{0}Push Token: {1}{2}\n", white, yellow, PTNotifications.GetInstance().GetDeviceTokenInfo());
		if (PatrolManager.GetInstance() != null)
		{
			m_stringBuilder.AppendFormat("\n");
			m_stringBuilder.AppendFormat("{0}Patrol Seed: {1}{2}\n", white, yellow, PatrolManager.GetInstance().Seed);
		}
		string text3 = PTVersionNumber.GetCurrentVersionNumber().ToString();
		if (!string.IsNullOrEmpty(text3))
		{
			m_stringBuilder.AppendFormat("\n");
			m_stringBuilder.AppendFormat("{0}Bundle Version: {1}{2}", white, yellow, text3);
		}
		if (BackEnd.GetInstance().GetFriends() != null)
		{
			List<BackEndFriend> friends = BackEnd.GetInstance().GetFriends().GetFriends();
			m_stringBuilder.AppendFormat("\n");
			m_stringBuilder.AppendFormat("{0}Friends List\n", white);
			// Set once any listed friend is not the local player, so a list holding only the local
			// player still prints the no-friends line.
			bool flag = false;
			foreach (BackEndFriend backEndFriend in friends)
			{
				string text4 = " ";
				if (backEndFriend.strGameCenterID != string.Empty)
				{
					text4 += "GC ";
				}
				if (backEndFriend.strFacebookID != string.Empty)
				{
					text4 += "FB ";
				}
				// The local player's tag replaces any GC or FB tags already added, and a pic tag
				// can still follow.
				if (backEndFriend.bIsLocalPlayer)
				{
					text4 = "ME! ";
				}
				if (backEndFriend.texAvatar != null)
				{
					text4 += "pic ";
				}
				string text5 = "[" + text4 + "] - <lv" + backEndFriend.iLevel + "> GS:" + backEndFriend.iGearRating.ToString() + "  " + backEndFriend.strDisplayName + "  ID: " + backEndFriend.strUID;
				if (!backEndFriend.bIsLocalPlayer)
				{
					flag = true;
				}
				m_stringBuilder.AppendFormat("{0}{1}\n", yellow, text5);
			}
			if (!flag)
			{
				m_stringBuilder.AppendFormat("{0}You have no friends :(\n", red);
			}
		}
		// The label is enabled only after the full text is assigned.
		m_label.text = m_stringBuilder.ToString();
		m_label.enabled = true;
	}
}
