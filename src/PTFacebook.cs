// Plain stand-in for the Facebook session: the player is never logged in.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's Facebook calls, on top of PTFacebookInterface's session. With no session the player
/// is not logged in, has no name, ID or token, and has no friends to invite.
/// </summary>
public static class PTFacebook
{
	private static Action<bool, bool> s_onLogin;
	private static Action<bool> s_onLogout;
	private static Action<int, List<long>> s_onFriendsInvited;

	public static string UserName
	{
		get { return null; }
	}

	public static string UserID
	{
		get { return null; }
	}

	public static string AccessToken
	{
		get { return null; }
	}

	public static void Init(Action<bool, bool> onLogin, Action<bool> onLogout, Action<int, List<long>> onFriendsInvited)
	{
		s_onLogin = onLogin;
		s_onLogout = onLogout;
		s_onFriendsInvited = onFriendsInvited;
	}

	public static bool IsLoggedIn()
	{
		return PTFacebookInterface.GetInstance().IsLoggedIn();
	}

	/// <summary>
	/// Log-in fails; the callbacks hear of it.
	/// </summary>
	public static void Login()
	{
		PTFacebookInterface.GetInstance().Login();
		if (s_onLogin != null)
		{
			s_onLogin(IsLoggedIn(), false);
		}
	}

	public static void Logout()
	{
		PTFacebookInterface.GetInstance().Logout();
		if (s_onLogout != null)
		{
			s_onLogout(true);
		}
	}

	/// <summary>
	/// Invites need a logged-in player; none are sent otherwise.
	/// </summary>
	public static void InviteFriends()
	{
		if (IsLoggedIn() && s_onFriendsInvited != null)
		{
			s_onFriendsInvited(0, new List<long>());
		}
	}

	public static Texture2D GetFriendAvatarTexture(string facebookID)
	{
		return null;
	}

	public static void RequestFriendAvatar(string facebookID)
	{
	}
}
