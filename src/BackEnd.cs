/*
 * Keeps one persistent back-end object that decides whether GameSparks may be used, logs in to it
 * and serves as the game's gateway to it. Init starts the Google Play and Facebook logins and the
 * server-settings download. The settings callback runs UpdateBackEndSupported, which runs the
 * ordered checks in CheckServerFlags and, the first time they pass, creates the GameSparks manager
 * and tries to authenticate with a saved token. After that, Update runs every frame. It gates
 * login attempts, turns the bit set of available networks into a requested login type and retries
 * with a growing delay. While logged in, it drives time sync, friends, periodic knight-profile
 * uploads and a two-list score-post retry queue that the GSManager timeout and success callbacks
 * update. Most request methods forward to GSManager only while logged in and otherwise do nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using GameSparks.Core;
using GameSparks.Api.Responses;
using GameSparks.Api.Messages;

public class BackEnd : MonoBehaviour, PTIBackEnd
{
	protected static PTModuleLog s_log = PTModuleLog.Create("BackEnd");

	/// <summary>
	/// Single instance, assigned by GetInstance, Init_NoFE or the first Start to run; every static
	/// accessor returns this object.
	/// </summary>
	private static BackEnd m_instance = null;

	/// <summary>
	/// Seconds of retry delay added per failed attempt, so the delay grows linearly: after the
	/// first timeout a post waits 5 s, after the third it waits 15 s.
	/// </summary>
	private const float c_timeBeforeRetryingScorePostPerAttempt = 5.0f;
	/// <summary>
	/// Seconds that a saved-token authentication or a Facebook/Google login attempt may run before
	/// Update treats it as failed.
	/// </summary>
	private const float c_maxTimeLoginAttempt = 10.0f;

	/// <summary>
	/// Index into the backoff table in Update. It is reset after a successful login, on OnGSActive,
	/// and when logged out while no login type is wanted.
	/// </summary>
	private int m_numLoginRetryAttempts = 0;
	/// <summary>
	/// True while a retry delay is armed. Update arms it on one frame and fires the login attempt
	/// on a later frame once m_nextLoginAttemptTime has passed.
	/// </summary>
	private bool m_loginRetryTimerActive = false;
	private System.DateTime m_nextLoginAttemptTime = new System.DateTime(2000, 1, 1);
	/// <summary>
	/// Only read by the test display, to show how long the current attempt has been running.
	/// </summary>
	private System.DateTime m_timeLastLoginAttempt = new System.DateTime(2000, 1, 1);

	/// <summary>
	/// Bit set of NetworkAvailableFlag values. Update compares it with m_prevNetworkAvailableFlags
	/// each frame, so a change made by SetNetworkAvailableFlag takes effect on the next Update.
	/// </summary>
	private int m_networkAvailableFlags = 0;
	private int m_prevNetworkAvailableFlags = 0;
	/// <summary>
	/// Requested is the type GetLoginType derives from the flags; current only becomes that value
	/// in OnGSAuthenticatedSuccess and is reset to None on failure, logout or a new attempt.
	/// </summary>
	private GameSparksLoginType m_requestedLoginType;
	private GameSparksLoginType m_currentLoginType;

	/// <summary>
	/// Set when the flags change to a different login type; consumed the first frame a login
	/// attempt is permitted.
	/// </summary>
	private bool m_requestChangeLoginState = false;
	private bool m_attemptingLogin = false;
	/// <summary>
	/// Shared by the saved-token wait and by explicit login attempts; StartAttemptLoginState resets
	/// it.
	/// </summary>
	private float m_attemptingLoginTimer = 0.0f;

	/// <summary>
	/// Update permits logins only once all three platform callbacks have reported; Init sets the
	/// Game Center one at once, so it does not hold logins back.
	/// </summary>
	private bool m_gameCenterAuthDone = false;
	private bool m_GPGSAuthDone = false;
	private bool m_facebookAuthDone = false;
	/// <summary>
	/// Result of the last CheckServerFlags evaluation; it stays false while cached settings are in
	/// use.
	/// </summary>
	private bool m_GSSupported = false;

	private const float USER_NAME_UPGRADE_CHECK_TIME = 30.0f;
	/// <summary>
	/// Counts down in seconds; because it starts at zero, the first logged-in frame runs the name
	/// check at once.
	/// </summary>
	private float m_userNameUpgradeCheckTimer = 0.0f;

	/// <summary>
	/// These once-per-session flags keep language, client version and VIP level from being resent
	/// on every re-login.
	/// </summary>
	private bool m_haveSetPlayerLanguageSegment = false;
	private bool m_haveSetClientVersionSegment = false;
	private bool m_haveSetVIPLevel = false;

	private ServerSettingsInterface m_serverSettings;
	private GSManager m_gameSparks = null;
	private BackEndFriends m_backEndFriends = null;

	private BackEndTime m_backEndTime;

	/// <summary>
	/// One entry per RefreshInterval value, built lazily by SetRefreshRates.
	/// </summary>
	private System.TimeSpan[] m_refreshIntervals = null;

	/// <summary>
	/// Social name captured from Facebook or Google Play at the last login attempt;
	/// GetPlayerSocialName falls back to it.
	/// </summary>
	private string m_playerSocialName = string.Empty;
	private bool m_playerIsFlaggedAsBanned = false;

	private bool m_preventBannedUsersLogin = false;

	/// <summary>
	/// Score posts sent and not yet confirmed. A timeout moves the newest one to
	/// m_scorePostsToRetry with a delay, and Update moves it back here when it is resent.
	/// </summary>
	private List<ScorePostData> m_scorePostsWaitingForConfirmation = new List<ScorePostData>();
	private List<ScorePostData> m_scorePostsToRetry = new List<ScorePostData>();

	/// <summary>
	/// Holds one pending profile callback; a new RequestKnightProfile replaces it.
	/// </summary>
	private System.Action<bool> m_onKnightProfileReceivedCallb = null;

	// the next time the banned users login setting is read from the server settings
	private System.DateTime m_nextPreventBannedUserLoginFlagCheck = new System.DateTime(2000, 1, 1);

	/// <summary>
	/// True when login is automatically being attempted using the
	/// previously saved GS authentication token
	/// (the 'Attempting Login' screen is shown during that time)
	/// </summary>
	private bool m_waitingForAutomaticAuthenticationUsingSavedToken = false;

	/// <summary>
	/// Flag that says we need to report that GameSparks has been connected
	/// (but we don't want to report it eagerly, because Analytics may not
	/// be constructed naturally yet during app startup)
	/// </summary>
	private bool m_needToReportGameSparksConnectedAnalytics = false;

	/// <summary>
	/// Result of the last profile request, polled through GetDownloadedKnightProfile and its state
	/// getter.
	/// </summary>
	private KnightProfile m_downloadedProfile = null;
	private KnightProfileState m_downloadedProfileState = KnightProfileState.Idle;

	//check to see if we should we actually do any server requests this frame
	private bool loginAttemptPermitted = true;

	/// <summary>
	/// Starts far in the past, so the first logged-in frame outside gameplay sends the profile.
	/// </summary>
	private System.DateTime m_nextKnightProfileSend = new System.DateTime(2000, 1, 1);

	/// <summary>
	/// Lets Update zero the saved-token timer on its first frame.
	/// </summary>
	private bool m_firstUpdateLoop = true;

	/// <summary>
	/// Lazily creates the back end on its own GameObject. m_instance is assigned before Init, so
	/// when Init calls GetInstance it gets this same object and does not recurse. DontDestroyOnLoad
	/// keeps the object across scene loads.
	/// </summary>
	public static BackEnd GetInstance()
	{
		if (m_instance == null)
		{
			GameObject go = new GameObject("[BackEnd]");
			m_instance = go.AddComponent<BackEnd>();
			m_instance.Init();
			DontDestroyOnLoad(m_instance);
			
			// Unlike Init_NoFE, this path also registers the instance with the anti-cheat time
			// source.
			PTAntiCheatTime.SetBackEnd(m_instance);
		}

		return m_instance;
	}

	/// <summary>
	/// Before the back end is supported no GSManager exists, so the property reports not logged in.
	/// </summary>
	public bool IsGameSparksLoggedIn
	{
		get
		{
			if (m_gameSparks != null)
				return m_gameSparks.IsLoggedIn();
			return false;
		}
	}

	public string GameSparksDisplayName
	{
		get
		{
			if (m_gameSparks != null)
				return m_gameSparks.UserDisplayName;
			return string.Empty;
		}
	}

	public string GameSparksUserID
	{
		get
		{
			if (m_gameSparks != null)
				return m_gameSparks.UserID;
			return string.Empty;
		}
	}

	/// <summary>
	/// No Game Center ID is ever provided; the property returns an empty string.
	/// </summary>
	public string GameCenterPlayerID
	{
		get { return string.Empty; }
	}

	/// <summary>
	/// An instance placed in a scene adopts the singleton only if none exists yet; otherwise it
	/// stays inert. m_GSSupported starts false, so the first supported evaluation is treated as a
	/// transition.
	/// </summary>
	void Start ()
	{
		if (m_instance == null)
		{
			m_instance = this;

			m_GSSupported = false;
			Init();
        }
	}

	static public bool IsInitialised()
	{
		return null != m_instance;
	}

	/// <summary>
	/// Same creation path as GetInstance, without registering with PTAntiCheatTime.
	/// </summary>
	static public void Init_NoFE()
	{
		if (m_instance == null)
		{
			GameObject go = new GameObject("[BackEnd]");
			m_instance = go.AddComponent<BackEnd>();
			m_instance.Init();
			DontDestroyOnLoad(m_instance);
		}
	}

	public void Init ()
	{
		// Game Center is marked done straight away, so Update waits only on the Google Play and
		// Facebook callbacks.
		m_gameCenterAuthDone = true;

		// login to google play
		PTGPGServicesManager.GetInstance().Initialise(OnGPGSAuthentication);

		// log into facebook
		GameSparksSettings.ApiKey = PTData.GetInstance().GetValue("data01");
		GameSparksSettings.ApiSecret = PTData.GetInstance().GetValue("data02");

		PTFacebook.Init(OnFBLogin, OnFBLogout, OnFriendsInvited);

		// The download callback leads to UpdateBackEndSupported, which is where GameSparks is
		// first created once the server checks pass.
		ServerSettingsInterface.Init(GameSparksSettings.PreviewBuild, OnSettingsDownloaded);
		m_serverSettings = ServerSettingsInterface.GetInstance();
		m_backEndFriends = new BackEndFriends();
		m_backEndTime = new BackEndTime();

		m_serverSettings.DownloadSettings();

		// Runs the support check only in a frame where unscaled time has crossed a whole-second
		// boundary, and only when the activation status is not already Active.
		if (GSManager.ActivationStatus != GameSparksActivationStatus.Active
			&& (Mathf.FloorToInt(Time.unscaledTime) != Mathf.FloorToInt(Time.unscaledTime - Time.unscaledDeltaTime)))
		{
			GetInstance().UpdateBackEndSupported();
		}
	}

	/// <summary>
	/// Sets the waiting flag and the SavedAuthToken login type before GSManager.Init, so Update
	/// holds back other login attempts until OnAuthenticationUsingSavedGSTokenResult reports.
	/// </summary>
	private void InitGameSparks ()
	{
        m_waitingForAutomaticAuthenticationUsingSavedToken = true;
        m_requestedLoginType = GameSparksLoginType.SavedAuthToken;
        GSManager.Init(OnGSMessageRecieved, OnGSActive, OnPostScoreTimedOut, OnPostScoreSuccess, OnRemovePostScoreAttempt, OnAuthenticationUsingSavedGSTokenResult);
		m_gameSparks = GSManager.GetInstance();

		//Attempt authentication using GS saved token
		string savedAuthToken = PlayerPrefs.GetString(GameSparks.Platforms.PlatformBase.PLAYER_PREF_AUTHTOKEN_KEY);

		if (string.IsNullOrEmpty(savedAuthToken) || savedAuthToken.Equals("0")) //this check is needed because unity hangs for ~5 minutes when attempting authentication using empty GS token string
		{
			// Reports failure at once when no token is stored, which clears the waiting flag so
			// Update can move on to platform logins.
			OnAuthenticationUsingSavedGSTokenResult(false);
		}
	}

    /// <summary>
    /// Ends the saved-token wait from either the GameSparks callback or the timeout in Update.
    /// Failure goes through OnGSAuthenticatedFail, which does nothing unless a login attempt is
    /// marked in progress.
    /// </summary>
    private void OnAuthenticationUsingSavedGSTokenResult(bool success)
    {
        m_waitingForAutomaticAuthenticationUsingSavedToken = false;

        SetNetworkAvailableFlag(NetworkAvailableFlag.SavedAuthToken, success);

        if (success)
        {
            OnGSAuthenticatedSuccess(null);
        }
        else
        {
            OnGSAuthenticatedFail(null);
        }
    }

    /// <summary>
    /// On resume, the retry timer is disarmed so the next Update re-arms it from the current time,
    /// and the time is rechecked. On pause, the game is saved and achievements are synced before
    /// the app is suspended.
    /// </summary>
    void OnApplicationPause(bool bPaused)
	{
		if (bPaused == false)
		{
			//reset login retry timer
			m_loginRetryTimerActive = false;
			CheckTime();
		}
		else
		{
			GameData.GetInstance().SaveGameIfRequired();
			AchievementManager.GetInstance().SynchroniseOnlineIfRequired();

			if (m_backEndTime != null)
			{
				// Invalidates the back-end time check, so the time is validated again after the
				// app resumes.
				m_backEndTime.InvalidateTimeCheck();
			}
		}
	}

	void OnApplicationQuit()
	{
		GameData.GetInstance().SaveGameIfRequired();
		AchievementManager.GetInstance().SynchroniseOnlineIfRequired();

		// Clears the GameSparks credentials held in settings when the app quits.
		GameSparksSettings.ApiKey = string.Empty;
		GameSparksSettings.ApiSecret = string.Empty;
	}

	/// <summary>
	/// Picks the login type by priority: Facebook, then Google, then Game Center. Without the
	/// Connectivity bit the result is None. Example: Connectivity|Google|Facebook gives Facebook,
	/// and Google alone without Connectivity gives None. No other bit maps to a login type.
	/// </summary>
	private GameSparksLoginType GetLoginType (int networkAvailableFlags)
	{
		if ((networkAvailableFlags & (int)NetworkAvailableFlag.Connectivity) == 0)
			return GameSparksLoginType.None;

		if ((networkAvailableFlags & (int)NetworkAvailableFlag.Facebook) != 0)
			return GameSparksLoginType.Facebook;

		if ((networkAvailableFlags & (int)NetworkAvailableFlag.Google) != 0)
			return GameSparksLoginType.Google;

		if ((networkAvailableFlags & (int)NetworkAvailableFlag.GameCenter) != 0)
			return GameSparksLoginType.GameCenter;

		return GameSparksLoginType.None;
	}

	// Update is called once per frame
	void Update ()
	{
		// Recomputed every frame; the blocks below can only turn it off.
		loginAttemptPermitted = true;

		//Skip until we know if we are logged in using saved GS token
		if (m_waitingForAutomaticAuthenticationUsingSavedToken)
		{
			// The saved-token wait shares m_attemptingLoginTimer with explicit login attempts.
			m_attemptingLoginTimer += Time.unscaledDeltaTime;

			//rely on the FE to start us with a time at zero to detect a timeout against this condition and also freezes
			if (m_firstUpdateLoop)
			{
				m_firstUpdateLoop = false;
				m_attemptingLoginTimer = 0;
			}

			if (m_attemptingLoginTimer > c_maxTimeLoginAttempt)
			{
				OnAuthenticationUsingSavedGSTokenResult(false);
			}
			else
			{
				loginAttemptPermitted = false;
			}
		}
		else if (IsGameSparksLoggedIn)
		{
			loginAttemptPermitted = false;
		}
		else
		{
			// Once the saved-token wait is over and the player is not logged in, attempts also
			// need all three platform auth callbacks to have reported.
			loginAttemptPermitted = m_GPGSAuthDone && m_gameCenterAuthDone && m_facebookAuthDone;
		}

		//STAGE 1 Update - Prevent certain triggers from causing login/retry attempt
		if (loginAttemptPermitted)
		{
			// A player flagged as banned cannot retry while the server setting read in stage 5
			// blocks banned users.
			if (m_playerIsFlaggedAsBanned && m_preventBannedUsersLogin)
			{
				loginAttemptPermitted = false;
			}			
		}

		// attempting login is tracked even during 'in game'
		if (m_attemptingLogin)
		{
			// Blocks new attempts while one is running; after c_maxTimeLoginAttempt seconds the
			// failure handler clears the attempt and logs GameSparks out.
			loginAttemptPermitted = false;
			m_attemptingLoginTimer += Time.unscaledDeltaTime;

			if (m_attemptingLoginTimer > c_maxTimeLoginAttempt)
			{
				OnGSAuthenticatedFail(null);
			}
		}

		//STAGE 2 Update - Login/retry implementation
		if (m_gameSparks != null)
		{			
			// Stage 2 needs the GameSparks manager, which exists only after UpdateBackEndSupported
			// has found the back end supported.
			bool bNetworkConnectionCheck = PTInternet.IsConnected();

			// Only a change in the flag bits recomputes the requested type. A change that maps to
			// the same type sets no request.
			if (m_networkAvailableFlags != m_prevNetworkAvailableFlags)
			{
				m_prevNetworkAvailableFlags = m_networkAvailableFlags;

				m_requestedLoginType = GetLoginType(m_networkAvailableFlags);
				if (m_requestedLoginType != m_currentLoginType)
				{
					m_requestChangeLoginState = true;
                }
			}

			// A pending type change is made immediately, without the backoff delay, once attempts
			// are permitted.
			if (loginAttemptPermitted && m_requestChangeLoginState)
			{
				m_requestChangeLoginState = false;
				
				if (m_requestedLoginType != m_currentLoginType)
				{					
					AttemptChangeLoginState();
				}
			}

			if (loginAttemptPermitted)
			{
				bool needNewConnection = false;

				// With nothing requested, a new connection state is needed if the current type
				// differs or a session is still logged in, because that state is reached by
				// logging out.
				if (m_requestedLoginType == GameSparksLoginType.None)
				{
					needNewConnection = (m_requestedLoginType != m_currentLoginType || m_gameSparks.IsLoggedIn());
				}
				else
				{
					// With a platform requested, a new connection is needed when the type differs
					// or the session is logged out, and only while the device reports internet.
					needNewConnection = ((m_requestedLoginType != m_currentLoginType || !m_gameSparks.IsLoggedIn()) && bNetworkConnectionCheck);
				}

				// if connection is not what is requested, start a retry timer
				// and attempt the login state change once it has expired
				if (needNewConnection)
				{
					// The first frame that needs a connection arms the timer; a later frame fires
					// the attempt once the due time passes and counts it.
					if (m_loginRetryTimerActive == false)
					{
						int[] retryIntervals = new int[] { 10, 20, 40, 60, 90, 120 };

						// The delay is taken from the table by retry count, clamped to the last
						// entry: 0 retries wait 10 s, 2 wait 40 s, and 7 or more wait 120 s.
						m_nextLoginAttemptTime = System.DateTime.UtcNow + new System.TimeSpan(0, 0, retryIntervals[Mathf.Max(0, Mathf.Min((retryIntervals.Length - 1), m_numLoginRetryAttempts))]);
						m_loginRetryTimerActive = true;
					}
					else if (System.DateTime.UtcNow > m_nextLoginAttemptTime)
					{
						m_loginRetryTimerActive = false;

						AttemptChangeLoginState();

						m_numLoginRetryAttempts++;
					}
				}
			}

			// This reset runs even when attempts are not permitted this frame.
			if (m_requestedLoginType == GameSparksLoginType.None)
			{
				//disconnecting by code
				if (m_gameSparks.IsAuthenticated() == false)
				{
					m_numLoginRetryAttempts = 0;
					m_loginRetryTimerActive = false;
				}
			}
			else if (m_gameSparks.IsLoggedIn() && m_requestedLoginType == m_currentLoginType || bNetworkConnectionCheck == false)
			{
				//success: connection is requested and enacted
				// reset the number of retries here
				m_numLoginRetryAttempts = 0;
				m_loginRetryTimerActive = false;
			}
		}
		
		// Logged-in services run only with an active session; the time and friends objects both
		// exist from Init.
		if (IsGameSparksLoggedIn)
		{

			m_backEndTime.Update();

			m_backEndFriends.Update();
			
			//STAGE 4 Update
			m_userNameUpgradeCheckTimer -= UnityEngine.Time.deltaTime;

			if (m_userNameUpgradeCheckTimer < 0.0f)
			{
				m_userNameUpgradeCheckTimer = USER_NAME_UPGRADE_CHECK_TIME;				
				CheckForUserNameUpdate();
			}
			
			// Profile uploads wait until the player is out of gameplay, then repeat every
			// KnightProfile interval. TriggerKnightProfileSend can move the next upload forward.
			if (!Global.IsInGame() && System.DateTime.UtcNow > m_nextKnightProfileSend)
			{
				SendKnightProfileNow();
				m_nextKnightProfileSend = System.DateTime.UtcNow + m_refreshIntervals[(int)RefreshInterval.KnightProfile]; //default to interval
			}

			//handle timeout posting to server
			//fail to post to server and we save for retry				 
			if (m_scorePostsToRetry.Count > 0)
			{
				// Ready posts are collected first and moved afterwards, because removing entries
				// from m_scorePostsToRetry inside the index loop would shift and skip elements.
				List<ScorePostData> newlyReadyForRetryScores = new List<ScorePostData>();
				
				for (int scoreIndex = 0; scoreIndex < m_scorePostsToRetry.Count; scoreIndex++)
				{
					ScorePostData scoreData = m_scorePostsToRetry[scoreIndex];
					scoreData.m_timeBeforeRetrying -= UnityEngine.Time.unscaledDeltaTime;

					// The updated value is stored back into the list, so the countdown persists
					// whether ScorePostData is a value or a reference type.
					m_scorePostsToRetry[scoreIndex] = scoreData;

					if (m_scorePostsToRetry[scoreIndex].m_timeBeforeRetrying <= 0.0f)
					{
						//time to try this one again
						newlyReadyForRetryScores.Add(m_scorePostsToRetry[scoreIndex]);
					}
				}
				
				// Each ready post goes back to the waiting list before it is resent, so the
				// timeout and success callbacks can find it there again.
				foreach (ScorePostData readyScorePost in newlyReadyForRetryScores)
				{
					m_scorePostsToRetry.Remove(readyScorePost);
					m_scorePostsWaitingForConfirmation.Add(readyScorePost);
					RetryPostScore(readyScorePost);
				}
			}
			
			// Connection analytics wait until GameSparks reports a real user ID instead of its
			// placeholder.
			if (m_needToReportGameSparksConnectedAnalytics && !m_gameSparks.UserID.Equals("[UNINITIALISED]"))
			{
				ReportGameSparksConnectedAnalytics();
			}		
		}
		
		//STAGE 5 Update: Check and update retrieved prevent login settings
		if (m_nextPreventBannedUserLoginFlagCheck < System.DateTime.UtcNow)
		{
			m_nextPreventBannedUserLoginFlagCheck = System.DateTime.UtcNow + GetRefreshInterval(RefreshInterval.BannedLockedOut);
			m_preventBannedUsersLogin = ServerSettingsInterface.GetInstance().GetBool("GameSparks.BlockBannedUsers", true);
		}
	}


	/// <summary>
	/// Sets the required login type to the BackEnd Session.
	/// This will cause the BackEnd to regenerate the SessionToken
	/// and retry connection.
	/// </summary>
	void AttemptChangeLoginState ()
	{
		m_currentLoginType = GameSparksLoginType.None;
		
		if (m_requestedLoginType != GameSparksLoginType.None && !m_gameSparks.IsLoggedIn())
		{
			// Reconnects first, because a logged-out session is disconnected by GSLogOut.
			m_gameSparks.Reconnect();
		}


		if (m_requestedLoginType == GameSparksLoginType.Facebook)
		{
			StartAttemptLoginState();
			// Facebook login passes the current Facebook access token to GameSparks and records
			// the Facebook user name as the social name.
			m_gameSparks.FacebookConnectionRequest(PTFacebook.AccessToken, OnGSAuthenticatedSuccess, OnGSAuthenticatedFail);
			m_playerSocialName = PTFacebook.UserName;
		}

		if (m_requestedLoginType == GameSparksLoginType.Google)
		{
			PTGPGServicesManager GPGServices = PTGPGServicesManager.GetInstance();
			if (GPGServices.IsAuthenticated())
			{
                m_playerSocialName = GPGServices.GetLocalPlayerName();
                StartAttemptLoginState();
                string authToken = "PTGPGS" + PTGPGServicesManager.GetInstance().GetLocalPlayerID();
                m_gameSparks.UsernamePasswordAuthenticationRequest(OnGSAuthenticatedSuccess, OnGSAuthenticatedFail, authToken, null, GetInitialUserDisplayName(), false);
            }
            else
            {
				// Without Google Play authentication the attempt is reported as failed at once;
				// the failure handler acts only if an attempt is still marked in progress.
				OnGSAuthenticatedFail(null);
			}
		}

		if (m_requestedLoginType == GameSparksLoginType.None)
		{
			GSLogOut();
		}

		// Recorded only for the test display's elapsed-time readout.
		m_timeLastLoginAttempt = System.DateTime.UtcNow;
	}

	/// <summary>
	/// Fills all six intervals from server settings, falling back to built-in defaults, then raises
	/// each to its minimum. Example: a server FriendsList value of 1 minute becomes 2 minutes,
	/// while the 15-minute default is left unchanged.
	/// </summary>
	void SetRefreshRates ()
	{
		m_refreshIntervals = new System.TimeSpan[6];

		if (m_serverSettings != null)
		{
			m_refreshIntervals[(int)RefreshInterval.RetryLogin] = m_serverSettings.GetTimeSpan("RetryLogin.RefreshTimeSpan", new System.TimeSpan(0, 0, 30));
			m_refreshIntervals[(int)RefreshInterval.FriendsList] = m_serverSettings.GetTimeSpan("FriendsList.RefreshTimeSpan", new System.TimeSpan(0, 15, 0));
			m_refreshIntervals[(int)RefreshInterval.AvatarRequest] = m_serverSettings.GetTimeSpan("AvatarRequest.RefreshTimeSpan", new System.TimeSpan(0, 2, 0));
			m_refreshIntervals[(int)RefreshInterval.DailyChallengeState] = m_serverSettings.GetTimeSpan("DailyChallenge.RefreshTimeSpan", new System.TimeSpan(0, 0, 30));
			m_refreshIntervals[(int)RefreshInterval.KnightProfile] = m_serverSettings.GetTimeSpan("KnightProfile.RefreshTimeSpan", new System.TimeSpan(0, 10, 0));
			m_refreshIntervals[(int)RefreshInterval.BannedLockedOut] = m_serverSettings.GetTimeSpan("BannedUserLockout.RefreshTimeSpan", new System.TimeSpan(0, 10, 0));
		}
		else
		{
			m_refreshIntervals[(int)RefreshInterval.RetryLogin] = new System.TimeSpan(0, 0, 30);
			m_refreshIntervals[(int)RefreshInterval.FriendsList] = new System.TimeSpan(0, 15, 0);
			m_refreshIntervals[(int)RefreshInterval.AvatarRequest] = new System.TimeSpan(0, 2, 0);
			m_refreshIntervals[(int)RefreshInterval.DailyChallengeState] = new System.TimeSpan(0, 0, 30);
			m_refreshIntervals[(int)RefreshInterval.KnightProfile] = new System.TimeSpan(0, 10, 0);
			m_refreshIntervals[(int)RefreshInterval.BannedLockedOut] = new System.TimeSpan(0, 10, 0);
		}

		// set minimum intervals
		SanityCheckRefreshRate(RefreshInterval.RetryLogin, new System.TimeSpan(0, 0, 10));
		SanityCheckRefreshRate(RefreshInterval.FriendsList, new System.TimeSpan(0, 2, 0));
		SanityCheckRefreshRate(RefreshInterval.AvatarRequest, new System.TimeSpan(0, 0, 30));
		SanityCheckRefreshRate(RefreshInterval.DailyChallengeState, new System.TimeSpan(0, 0, 30));
		SanityCheckRefreshRate(RefreshInterval.KnightProfile, new System.TimeSpan(0, 2, 0));
		SanityCheckRefreshRate(RefreshInterval.BannedLockedOut, new System.TimeSpan(0, 1, 0));
	}

	/// <summary>
	/// Only ever raises an interval; values at or above the minimum are kept.
	/// </summary>
	void SanityCheckRefreshRate (RefreshInterval refreshType, System.TimeSpan ts)
	{
		if (m_refreshIntervals[(int)refreshType] < ts)
		{
			m_refreshIntervals[(int)refreshType] = ts;
		}
	}

	/// <summary>
	/// The table is built lazily, so this can be called before UpdateBackEndSupported first builds
	/// it, as the stage 5 check in Update does.
	/// </summary>
	public System.TimeSpan GetRefreshInterval (RefreshInterval refreshType)
	{
		if (m_refreshIntervals == null)
		{
			SetRefreshRates();
		}

		return m_refreshIntervals[(int)refreshType];
	}

	/// <summary>
	/// A successful login grants the one-time Facebook reward if it is unclaimed, logs the
	/// connection and re-evaluates back-end support. The done flag is set on failure too, so a
	/// failed Facebook login still lets Update proceed.
	/// </summary>
	private void OnFBLogin (bool result, bool isFirstLogin)
	{		
		if (result)
		{
			// add a reward for connecting FB
			// check if the player already did claim this
			GameDataPlayer player = GameData.GetInstance().GetPlayerData();
			if (player.GetHasRecievedFacebookIncentive() == false)
				AwardFacebookLoginIncentive();

			Analytics.GetCastedInstance().RecordEvent_SocialConnect(PTAnalyticsDeltaDNA.ESocialPlatform.FACEBOOK, PTFacebook.UserName, PTFacebook.UserID);
			
			UpdateBackEndSupported();
		}

		m_facebookAuthDone = true;

		// Updating the flag makes Update switch the requested type to or from Facebook on its next
		// frame.
		SetNetworkAvailableFlag(NetworkAvailableFlag.Facebook, result);
	}

	private void OnFBLogout(bool result)
	{
		SetNetworkAvailableFlag(NetworkAvailableFlag.Facebook, false);
	}

	/// <summary>
	/// Adds the configured hard-currency reward and marks it claimed, then saves at once so the
	/// claimed flag persists. The notification is queued only when the notification manager exists,
	/// but the currency and analytics are recorded either way.
	/// </summary>
	void AwardFacebookLoginIncentive()
	{
		// give the prize
		int iRewardAmount = CoreValues.Get().FacebookIncentiveHardCurrency;
		GameDataPlayer player = GameData.GetInstance().GetPlayerData();
		player.AddCurrency(iRewardAmount, ECurrencyType.Hard);
		player.SetHasRecievedFacebookIncentive();

		// save the flag imediately
		GameData.GetInstance().RequestSaveGame();

		if (PTUINotificationManager.IsInitialised())
		{
			UINotificationSimple notification = (UINotificationSimple)PTUINotificationManager.GetListedNotification("UISimpleNotification");
			notification.SetTitle(GameText.Get("STRDLG_FACEBOOK_REWARD_TITLE"));
			notification.SetMessage(string.Format(GameText.Get("STRDLG_FACEBOOK_REWARD_MSG"), GameText.GetCurrencyString(ECurrencyType.Hard, iRewardAmount)));
			PTUINotificationData notificationData = new PTUINotificationData(notification);
			PTUINotificationManager.QueueEntry(notificationData);
		}

		PTDeltaDNAReward reward = AnalyticsHelper.CreateReward("Connect", ECurrencyType.Hard, iRewardAmount);
		Analytics.GetCastedInstance().RecordEvent_SocialReward(PTAnalyticsDeltaDNA.ESocialPlatform.FACEBOOK, reward );
	}

	/// <summary>
	/// Logs out only a logged-in session, but disconnects and clears friends whenever the manager
	/// exists. The current type ends up None in every case.
	/// </summary>
	private void GSLogOut ()
	{
		if (m_gameSparks != null)
		{
			if (m_gameSparks.IsLoggedIn())
			{
				m_gameSparks.LogOut();
			}

			m_gameSparks.Disconnect();
			m_backEndFriends.Reset();
		}

		m_currentLoginType = GameSparksLoginType.None;
    }

    /// <summary>
    /// Rewards invited Facebook friends not rewarded before, up to a lifetime cap. Example: with a
    /// cap of 10 and 8 already rewarded, 3 new IDs give min(2, 3) = 2 paid invites, and all 3 IDs
    /// are recorded. Once the cap is reached the remaining count is zero or negative, so nothing is
    /// paid.
    /// </summary>
    void OnFriendsInvited (int num, List<long> ids)
	{
		GameDataSettings settings = GameData.GetInstance().GetSettings();
		List<string> rewardedInvitedFBIDs = settings.RewardedInvitedFBFriendID;

		List<string> friendsToReward = new List<string>();
		QuestSystem questSystem = GameData.GetInstance().GetQuestSystem();

		// reward friends we haven't rewarded before
		foreach (long id in ids)
		{
			string idStr = id.ToString();
			if (!rewardedInvitedFBIDs.Contains(idStr))
			{
				friendsToReward.Add(idStr);
				// Each previously unrewarded ID raises one quest event, even when the cap leaves
				// it unpaid.
				questSystem.HandleQuestEvent(EQuestEvent.FacebookInvite, null, null);
			}
		}

		if (friendsToReward.Count > 0)
		{
			Analytics.GetCastedInstance().RecordEvent_FacebookInviteFriends("New", friendsToReward.Count);
		}
		if (rewardedInvitedFBIDs.Count > 0)
		{
			// The "Existing" count is taken before this call's new IDs are appended to the list.
			Analytics.GetCastedInstance().RecordEvent_FacebookInviteFriends("Existing", rewardedInvitedFBIDs.Count);
		}

		// white list the friends who agreed to the rewards
		int iNumRewardableFriends = CoreValues.Get().SocialValues.MaxRewardedFBInvite - rewardedInvitedFBIDs.Count;
		int iNumFriendsToReward = Mathf.Min(iNumRewardableFriends, friendsToReward.Count);
		rewardedInvitedFBIDs.AddRange(friendsToReward);

		if (iNumFriendsToReward > 0)
		{
			int hcPerRewardedInvite = CoreValues.Get().SocialValues.HardCurrencyPerRewardedFBInvite;
			int reward = iNumFriendsToReward * hcPerRewardedInvite;
			GameData.GetInstance().GetPlayerData().AddCurrency(reward, ECurrencyType.Hard);

			// trigger nortifications
			if (PTUINotificationManager.IsInitialised())
			{
				UINotificationSimple notification = (UINotificationSimple)PTUINotificationManager.GetListedNotification("UISimpleNotification");
				notification.SetTitle(GameText.Get("STRDLG_FACEBOOK_REWARD_TITLE"));

				string strDescription = string.Empty;
				
				if (iNumFriendsToReward == 1)
				{
					strDescription = string.Format(GameText.Get("STRDLG_FACEBOOK_FRIEND_INVITE_MSG_REWARD_SINGULAR"), GameText.GetCurrencyString(ECurrencyType.Hard, reward));
				}
				else
				{
					strDescription = string.Format(GameText.Get("STRDLG_FACEBOOK_FRIEND_INVITE_MSG_REWARD_PLURAL"), iNumFriendsToReward, GameText.GetCurrencyString(ECurrencyType.Hard, reward));
				}

				notification.SetMessage(strDescription);
				PTUINotificationData notificationData = new PTUINotificationData(notification);
				PTUINotificationManager.QueueEntry(notificationData);
			}

			PTDeltaDNAReward deltaReward = AnalyticsHelper.CreateReward("Invite", ECurrencyType.Hard, reward);
			Analytics.GetCastedInstance().RecordEvent_SocialReward(PTAnalyticsDeltaDNA.ESocialPlatform.FACEBOOK, deltaReward);
		}
		else
		{
			// When friends were invited but none could be rewarded, the player is told the invites
			// were not unique.
			if (num > 0 && PTUINotificationManager.IsInitialised()) // and we didnt reward the invited friends
			{
				UINotificationSimple notification = (UINotificationSimple)PTUINotificationManager.GetListedNotification("UISimpleNotification");
				notification.SetTitle(GameText.Get("STR_FACEBOOK"));
				notification.SetMessage(GameText.Get ("STRDLG_FACEBOOK_FRIEND_INVITE_MSG_NONUNIQUE"));
				PTUINotificationData notificationData = new PTUINotificationData(notification);
				PTUINotificationManager.QueueEntry(notificationData);
			}
		}

		// save the flag imediately
		GameData.GetInstance().RequestSaveGame();
	}

	/// <summary>
	/// Sets or clears one bit in the flag set; Update picks up the change on its next frame by
	/// comparing it with the previous flags.
	/// </summary>
	public void SetNetworkAvailableFlag (NetworkAvailableFlag flag, bool enabled)
	{
		if (enabled)
		{
			m_networkAvailableFlags |= (int)flag;
		}
		else
		{
			m_networkAvailableFlags &= ~(int)flag;
		}
	}
	
	private void OnSettingsDownloaded(bool isFirstDownload, bool usedCachedSettings)
	{
		UpdateBackEndSupported(isFirstDownload, usedCachedSettings);
	}

	/// <summary>
	/// Any activation status other than Active counts as locked out, including the initial Unset.
	/// </summary>
	public bool IsGameSparksLockedOut()
	{
		return !(GSManager.ActivationStatus == GameSparksActivationStatus.Active);
	}

	/// <summary>
	/// Runs the gate checks in order and stops at the first that fails, whose status it reports.
	/// Order: the server active switch (default off), valid version numbers, client at least the
	/// required version, server not newer than required (maintenance), banned users, progression
	/// (neither Multiplayer nor Daily Challenge unlocked), then the three cheat checks. If all
	/// pass, the status is Active and it returns true.
	/// </summary>
	public bool CheckServerFlags(out GameSparksActivationStatus gsactiveStatus)
	{
		gsactiveStatus = GameSparksActivationStatus.Unset;

		bool bGSResult = ServerSettingsInterface.GetInstance().GetBool("GameSparks.Active", false);
		if (bGSResult == false)
		{
			gsactiveStatus = GameSparksActivationStatus.Blocked_FromServerSettings;
		}
		else
		{
			PTVersionNumber requiredClientVersion = ServerSettingsInterface.GetInstance().GetGamesparksRequiredClientVersion();
			PTVersionNumber currentClientVersion = PTVersionNumber.GetCurrentVersionNumber();
			PTVersionNumber serverVersion = ServerSettingsInterface.GetInstance().GetGamesparksServerVersion();

			if (!currentClientVersion.IsValid() || !serverVersion.IsValid() || !requiredClientVersion.IsValid())
			{
				bGSResult = false;
				gsactiveStatus = GameSparksActivationStatus.Blocked_InvalidVersionOrNoServerSettings;
			}
			else if (currentClientVersion < requiredClientVersion)
			{
				//server requires newer version of client
				bGSResult = false;
				gsactiveStatus = GameSparksActivationStatus.Blocked_ClientTooOld;
			}
			else if (serverVersion > requiredClientVersion)
			{
				bGSResult = false;
				gsactiveStatus = GameSparksActivationStatus.Blocked_ServerMaintenance;
			}
		}

		if (bGSResult)
		{
			// Here the block-banned setting defaults to false, unlike the per-frame read in
			// Update, which defaults to true.
			bool bXServerSetting = ServerSettingsInterface.GetInstance().GetBool("GameSparks.BlockBannedUsers", false);
			if (bXServerSetting && m_playerIsFlaggedAsBanned)
			{
				bGSResult = false;
				gsactiveStatus = GameSparksActivationStatus.Blocked_FromBeingBanned;
			}
		}

		if (bGSResult)
		{
			bool bProgressionBlockCheck = (!(GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.Multiplayer)) &&
				!(GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.DailyChallenge)));

			if (bProgressionBlockCheck)
			{
				bGSResult = false;
				gsactiveStatus = GameSparksActivationStatus.Blocked_FromProgress;
			}
		}

		if (bGSResult)
		{
			int hardCurBanSeverity = 0;
			int softCurBanSeverity = 0;

			// The cheat checks run in order, and each later check runs only if the earlier ones
			// passed, so only the first matching cheat status is reported.
			if (CheatDetectionUtil.GetInstance().IsPlayerAHardCurrencyCheater(out hardCurBanSeverity)
				|| CheatDetectionUtil.GetInstance().IsPlayerASoftCurrencyCheater(out softCurBanSeverity))
			{
				bGSResult = false;
				gsactiveStatus = GameSparksActivationStatus.Blocked_FromCurrencyCheating;
			}

			int jailbreakBanSeverity = 0;
			if (bGSResult && CheatDetectionUtil.GetInstance().IsPlayerAJailbreakCheater(out jailbreakBanSeverity))
			{
				bGSResult = false;
				gsactiveStatus = GameSparksActivationStatus.Blocked_FromJailBreakCheating;
			}

			int receiptValidationBanSeverity = 0;
			if (bGSResult && CheatDetectionUtil.GetInstance().IsPlayerAReceiptValidationCheater(out receiptValidationBanSeverity))
			{
				bGSResult = false;
				gsactiveStatus = GameSparksActivationStatus.Blocked_FromReceiptValidationCheating;
			}
		}

		if (bGSResult)
		{
			gsactiveStatus = GameSparksActivationStatus.Active;
		}

		return bGSResult;
	}

	/// <summary>
	/// Updates whether the back end is supported or not.
	/// </summary>
	public void UpdateBackEndSupported (bool isFirstDownload = false, bool usedCachedSettings = false)
	{
		bool bChanged = m_GSSupported;
		
		GameSparksActivationStatus activeStatus = GameSparksActivationStatus.Unset;

		bool backendSupported = !usedCachedSettings;
		if (backendSupported)
		{
			backendSupported = CheckServerFlags(out activeStatus);
		}
		else if (usedCachedSettings)
		{
			activeStatus = GameSparksActivationStatus.Blocked_FromUsingCachedServerSettings;
		}

		m_GSSupported = backendSupported;
		// The GameSparks manager is created only once, on the first evaluation that finds the back
		// end supported.
		if (m_GSSupported && null == m_gameSparks)
		{
			InitGameSparks();
		}

		GSManager.ActivationStatus = activeStatus;

		// Queues the server-settings notification only when the activation status has just changed
		// to Blocked_ByNewerServerSettingsVersion.
		if (GSManager.ActivationStatusHasJustChangedTo(GameSparksActivationStatus.Blocked_ByNewerServerSettingsVersion))
		{
			PTUINotification notification = PTUINotificationManager.GetListedNotification("UIServerSettingsNotification");
			UIServerSettingsNotificationData data = new UIServerSettingsNotificationData(notification);
			PTUINotificationManager.QueueEntry(data);
		}

		// On becoming supported, the refresh rates are rebuilt from the now-current settings and
		// the GameSparks network bit is set.
		if (m_GSSupported && !bChanged)
		{
			SetRefreshRates();
			SetNetworkAvailableFlag(NetworkAvailableFlag.GameSparks, true);
		}
		else if (!m_GSSupported && bChanged)
		{
			SetNetworkAvailableFlag(NetworkAvailableFlag.GameSparks, false);
		}

		if (null != m_gameSparks)
		{
			m_gameSparks.IsSupported = m_GSSupported;
		}
	}

	// ------------------ GAMESPARKS ------------------

	/// <summary>
	/// Raised when the GameSparks connection receives a generic message, outside of the normal request/response system.
	/// </summary>
	/// <param name="message">The GS Message.</param>
	private void OnGSMessageRecieved (GSMessage message)
	{
	}

	/// <summary>
	/// A connection going active restarts the backoff from the shortest delay.
	/// </summary>
	private void OnGSActive (bool isActive)
	{
		m_numLoginRetryAttempts = 0;
	}

	/// <summary>
	/// Runs the post-login work. It ends the attempt, rechecks the name and time, refreshes friends
	/// and periodic challenges, and marks the requested type as current, which stops Update from
	/// retrying. It then sends one-time segment data, syncs leaderboards once per player and
	/// uploads the knight profile.
	/// </summary>
	private void OnGSAuthenticatedSuccess (AuthenticationResponse response)
	{		
		m_attemptingLogin = false;

		CheckForUserNameUpdate(true);

		CheckTime();

		m_backEndFriends.RefreshFriendsList(true);
		GameData.GetInstance().GetPeriodicChallengeCollection().ResetRanksOnAccountChange();
		GameData.GetInstance().GetPeriodicChallengeCollection().RefreshWithAllAvailablePeriodicChallenges();

		m_currentLoginType = m_requestedLoginType;
		m_numLoginRetryAttempts = 0;

		SendPushRegistrationRequest();

		//Sync leaderboards - if not yet synced for that player
		GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
		// The synced flag lives in player data, so leaderboards are synced only once for that
		// player data.
		if (!playerData.HasSyncedLeaderboards())
		{
			SyncLeaderboards();
			playerData.SetHasSyncedLeaderboards();
		}
		if (!m_haveSetPlayerLanguageSegment)
		{
			GSManager.GetInstance().SetPlayerLanguage(PTLanguages.GetCurrentLanguage().ToString());
			m_haveSetPlayerLanguageSegment = true;
		}
		if (!m_haveSetClientVersionSegment)
		{
			string result = PTVersionNumber.GetCurrentVersionNumber().ToString();
			GSManager.GetInstance().SetClientVersion(result);
			m_haveSetClientVersionSegment = true;
		}
		if (!m_haveSetVIPLevel)
		{
			// VIP level is marked set only when UpdateVIPLevel succeeds, so a failed attempt is
			// retried on the next successful login.
			UpdateVIPLevel();
		}
		// Analytics are deferred to Update, which waits until the user ID is initialised.
		m_needToReportGameSparksConnectedAnalytics = true;
		SendKnightProfileNow();
	}

	private void ReportGameSparksConnectedAnalytics()
	{
		string username = m_gameSparks.UserID;
		Analytics.GetCastedInstance().RecordEvent_GameSparksConnect(m_currentLoginType.ToString(), username);
		m_needToReportGameSparksConnectedAnalytics = false;
	}

	/// <summary>
	/// Calls the manager without a null check. Callers reach it only after a successful login or
	/// from Update while logged in.
	/// </summary>
	private void SendKnightProfileNow ()
	{
		KnightState knight = GameData.GetInstance().GetMainKnightState();
		string serialisedKnightData = knight.SerialiseAsBase64EncodedXML();
		int playerLevel = GameData.GetInstance().GetPlayerData().GetCurrentLevel();
		int totalGearLevel = knight.CalcTotalGearScore();

		m_gameSparks.SendKnightProfile(serialisedKnightData, playerLevel, totalGearLevel);
	}

	private void OnGSAuthenticatedFail (AuthenticationResponse response)
	{
		//Something went wrong, disconnect, it will retry backing off until connection is established
		if (!m_attemptingLogin)
		{
			return;
		}
		m_currentLoginType = GameSparksLoginType.None;
		m_attemptingLogin = false;

		m_gameSparks.LogOut();
	}

	/// <summary>
	/// Making the due time now causes the next logged-in Update outside gameplay to upload the
	/// profile.
	/// </summary>
	public void TriggerKnightProfileSend()
	{
		m_nextKnightProfileSend = System.DateTime.UtcNow;
    }

    public void SendPushRegistrationRequest ()
	{
		if (m_gameSparks != null && IsGameSparksLoggedIn)
		{
			m_gameSparks.SendPushRegistrationRequest();
		}
	}

	#region GPGS_CODE

	/// <summary>
	/// Like the other platform callbacks, this records that Game Center has reported and sets its
	/// network bit from the result.
	/// </summary>
	private void OnGameCenterAuthentication (bool success)
	{
		m_gameCenterAuthDone = true;
		SetNetworkAvailableFlag(NetworkAvailableFlag.GameCenter, success);
	}

	// this function retried after 1 second after failure.
	System.Collections.IEnumerator TryLoggingIntoGameSparks ()
	{
		while (!IsGameSparksLoggedIn)
		{
			AttemptChangeLoginState();

			yield return new WaitForSecondsRealtime(1.0f);
		}
		yield break;
	}

	/// <summary>
	/// Raised when the Google Play services login attempt response.
	/// </summary>
	/// <param name="success">Did the login succeed.</param>
	private void OnGPGSAuthentication (bool success)
	{
		// Marked done whatever the result, so Update does not wait on Google Play after it has
		// answered.
		m_GPGSAuthDone = true;

		SetNetworkAvailableFlag(NetworkAvailableFlag.Google, success);

		if (success)
		{
			// A successful Google Play login also requests a cloud-save read.
			PTCloudSaveManager.GetInstance().RequestCloudSaveRead ();
		}
	}

	#endregion

	/// <summary>
	/// Requests the combined friends.
	/// </summary>
	/// <param name="responseCallback">Response callback.</param>
	public void RequestCombinedFriends (System.Action<List<GSData>> responseCallback)
	{
		if (m_gameSparks != null)
		{
			string fbID = string.Empty;
			if (PTFacebook.IsLoggedIn())
			{
				fbID = PTFacebook.UserID;
			}

			string gcID = string.Empty;
			string steamID = string.Empty;
			List<string> otheUserIDs = new List<string>();
			string name = PTFacebook.UserName;
			m_gameSparks.RequestFriends(fbID, name, gcID, steamID, otheUserIDs, responseCallback);
		}
	}

	/// <summary>
	/// Re-requests the name of the knight to be uploaded to the back end if the name has changed on the client.
	/// Checks isLoggedIn internally before performing any functionality - so its permissable to 'waste time' calling this immediately when not logged in 
	/// since it can then live in Update.
	/// </summary>
	public void CheckForUserNameUpdate (bool isInitialLogin = false)
    {
        if (m_gameSparks != null && m_gameSparks.IsAuthenticated())
        {
			string currentName = GameData.GetInstance().GetPlayerData().GetKnightName();

			bool bPerformUpdate = false;					
			if (m_gameSparks.UserDisplayName != currentName)
			{
				bPerformUpdate = true;
			}

			string defaultName = GameData.GetInstance().GetPlayerData().GetDefaultKnightName();
			if (currentName == defaultName)//was default name, upgrade now
			{
				// Random.Range with ints excludes the upper bound, giving 0–99998, and D6 pads to
				// six digits, so 4217 becomes "004217".
				currentName = string.Format("{0} #{1}", defaultName, Random.Range(0, 99999).ToString("D6"));
				bPerformUpdate = true;
			}
			// never re-send defaultname, implied user it already has one set				
			if (m_gameSparks.UserDisplayName.StartsWith(defaultName + " ") && currentName.StartsWith(defaultName + " "))
			{
				bPerformUpdate = false;
			}

			if (bPerformUpdate)
			{
				m_gameSparks.RequestChangeDisplayName(currentName);
			}
        }
    }

	/// <summary>
	/// Applies the same suffix rule as CheckForUserNameUpdate, with a new random number on each
	/// call, to name a new Google login.
	/// </summary>
	public string GetInitialUserDisplayName()
    {
        string currentName = GameData.GetInstance().GetPlayerData().GetKnightName();
        string defaultName = GameData.GetInstance().GetPlayerData().GetDefaultKnightName();
		
        if (currentName == defaultName)//was default name, upgrade now
        {
            currentName = string.Format("{0} #{1}", defaultName, Random.Range(0, 99999).ToString("D6"));
        }

        return currentName;
    }

	/// <summary>
	/// Gets the name of the social network.
	/// </summary>
	/// <returns>The social network name.</returns>
	public string GetSocialNetworkName ()
	{
		string strName = GetFacebookName();
		if (strName != null && strName != string.Empty)
		{
			return strName;
		}

		string strNameGC = GetGameCenterName();
		if (strNameGC != null && strNameGC != string.Empty)
		{
			return strNameGC;
		}

		return null;
	}

	public string GetFacebookName()
	{
        if (PTFacebook.IsLoggedIn())
        {
            string localName = PTFacebook.UserName;
            if (localName != null)
            {
                return localName; // not in [name] format, dont care
            }
        }

        return null;
    }

	public string GetGameCenterName()
	{
		// GameCenter not supported
		return null;
	}

    /// <summary>
    /// Checks each character of the lowercased name against an allowed set of letters, digits,
    /// accented letters, space and some punctuation. Null is rejected, while an empty string passes
    /// because the loop never runs.
    /// </summary>
    public bool ValidateUserName(string strName)
    {
        if (strName == null) return false;
        string lowerCase = strName.ToLower();

        string legalChars = " 0123456789abcdefghijklmnopqrstuvwxyz-+=!()#*.,;:àèìòùáéíóúëïüâêîôûçßäöü¡¿ñ";
        for (int ch = 0; ch < strName.Length; ch++)
        {
            if (legalChars.Contains(lowerCase[ch].ToString()) == false)
            {
                return false;
            }
        }

        return true;
    }

	public BackEndTime GetTime()
	{
		return m_backEndTime;
	}	

	public void CheckTime ()
	{
		if (m_backEndTime != null)
		{
			m_backEndTime.CheckTime();
		}
	}

	public bool IsSyncedTimeValid()
	{
		if (m_backEndTime == null)
		{
			return false;
		}

		return m_backEndTime.IsSyncedTimeValid();
	}

	public System.DateTime GetCurrentSyncedUTCTime()
	{
		// this should probably not be called before validating the time, 
		// but it still the closest time we have when the time was not validated...
		return m_backEndTime.GetCurrentSyncedUTCTime();
	}

	// ------------------- Back End Server Functions --------------------

	/// <summary>
	/// Requests the leaderboard data from the backend.
	/// </summary>
	/// <param name="lbID">Leaderboard ID.</param>
	/// <param name="partitionName">Name of the Partition. Needed if your leaderboard uses partitions.</param>
	/// <param name="partitionKey">Partition key.</param>
	/// <param name="maxEntries">Max amount of entries to be returned.</param>
	/// <param name="lbView">View relative to the entry of the player. Not supported by all back end file systems.</param>
	/// <param name="onDataRecievedCallback">A callback for when the leaderboard results are recieved.</param>
	public void RequestLeaderboardData (string lbID, string partitionName, string partitionKey, int maxEntries, LeaderboardView lbView = LeaderboardView.Default, System.Action<List<LeaderboardUser>> onDataRecievedCallback = null)
	{
		if ((m_gameSparks != null) && (IsGameSparksLoggedIn))
		{
			m_gameSparks.RequestLeaderboardData(lbID, partitionName, partitionKey, maxEntries, lbView, onDataRecievedCallback);
		}
	}

	/// <summary>
	/// Queues the request as a "PeriodicChallenge" post before sending it, so timeout and success
	/// callbacks can find it. The stored challenge index and callback let RetryPostScore resend the
	/// identical request. The default score of -1 is queued like any other score.
	/// </summary>
	public void RequestPeriodicChallengeRankAndTierAndParticipantCountAndOptionallyPostScore(string periodicChallengeID,
                                                                                             int periodicChallengeIndex,
                                                                                             System.Action<int, int, int, int> onDataRecievedCallback,
                                                                                             int optionalScore = -1)
    {
		if ((m_gameSparks != null) && (IsGameSparksLoggedIn))
		{
			// Retrieve friends to determine whether we beat any or not
			List<BackEndFriend> theSocialLadder = m_backEndFriends.GetFriends();

			// Add score to posting queue
			ScorePostData scorePostingData = new ScorePostData();
			scorePostingData.m_type = "PeriodicChallenge";
			scorePostingData.m_timeBeforeRetrying = 0.0f;
			scorePostingData.m_postAttemptCount = 0;
			scorePostingData.m_score = optionalScore;
			scorePostingData.m_strChallengeID = periodicChallengeID;
			scorePostingData.m_level = 0;
			scorePostingData.m_backendFriends = theSocialLadder;
			scorePostingData.m_pcIndex = periodicChallengeIndex;
			scorePostingData.m_onPCParticipationDataRequestAndScoreOptionallyPostedSuccess = onDataRecievedCallback;
			scorePostingData.m_onScorePostedSuccess = null; // No more callbacks needed, just cleaning the post queue
			scorePostingData.m_onScorePostedFailed = null; // No more callbacks needed, just cleaning the post queue
			m_scorePostsWaitingForConfirmation.Add(scorePostingData);

			m_gameSparks.RequestPeriodicChallengeRankAndTierAndParticipantCountAndOptionallyPostScore(periodicChallengeID,
																									  periodicChallengeIndex,
                                                                                                      onDataRecievedCallback,
                                                                                                      optionalScore,
																									  theSocialLadder,
                                                                                                      OnPeriodicChallengeScoreFriendBeat);
        }
    }

	/// <summary>
	/// Requests all the available periodic challenges.
	/// </summary>
	/// <param name="onDataRecievedCallback">A callback for when the periodic challenges are recieved.</param>
	public void GetAllAvailablePeriodicChallenges(System.Action<List<GSData>> onDataRecievedCallback)
	{
		if ((m_gameSparks != null) && (IsGameSparksLoggedIn))
		{
			m_gameSparks.RequestAllAvailablePeriodicChallenges(onDataRecievedCallback);
		}
	}

	/// <summary>
	/// Posts the score to the Leaderboards.
	/// </summary>
	/// <param name="score">Score.</param>
	public void PostScore(int score)
	{
		if ((m_gameSparks != null) && (IsGameSparksLoggedIn))
		{
			string leaderboardID = MakeLeaderboardStringID();
			int level = GameData.GetInstance().GetPlayerData().GetCurrentLevel();

			// Retrieve friends to determine whether we beat any or not
			List<BackEndFriend> theSocialLadder = m_backEndFriends.GetFriends();
			
			ScorePostData scorePostingData = new ScorePostData();
			scorePostingData.m_type = "Campaign";
			scorePostingData.m_timeBeforeRetrying = 0.0f;
			scorePostingData.m_postAttemptCount = 0;
			scorePostingData.m_score = score;
			scorePostingData.m_strChallengeID = leaderboardID;
			scorePostingData.m_level = level;
			scorePostingData.m_backendFriends = theSocialLadder;
			m_scorePostsWaitingForConfirmation.Add(scorePostingData);
			
			m_gameSparks.PostScore(score, leaderboardID, level, theSocialLadder, OnScorePostedFriendBeat);
		}
	}

	/// <summary>
	/// Dispatches on the stored type string. If the session has dropped, nothing is sent and the
	/// entry stays in the waiting list until a timeout or success callback moves it.
	/// </summary>
	void RetryPostScore(ScorePostData spd)
	{
		if ((null != m_gameSparks) && (IsGameSparksLoggedIn))
		{
			if (spd.m_type.Equals("Campaign"))
			{
				m_gameSparks.PostScore(spd.m_score, spd.m_strChallengeID, spd.m_level, spd.m_backendFriends, OnScorePostedFriendBeat);
			}
			else if (spd.m_type.Equals("PeriodicChallenge"))
			{
				m_gameSparks.RequestPeriodicChallengeRankAndTierAndParticipantCountAndOptionallyPostScore(spd.m_strChallengeID, spd.m_pcIndex, spd.m_onPCParticipationDataRequestAndScoreOptionallyPostedSuccess, spd.m_score, spd.m_backendFriends, OnPeriodicChallengeScoreFriendBeat);
			}
		}
	}

	// Provides a string that identifies the current level and challenge
	public static string MakeLeaderboardStringID ()
	{
		return GameData.GetInstance().GetSelectedLevel().GetID() + "_" + GameData.GetInstance().GetSelectedChallenge().GetID();
	}

	/// <summary>
	/// Syncs the leaderboards.
	/// </summary>
	void SyncLeaderboards ()
	{
		m_gameSparks.SyncLeaderboards();
	}

	/// <summary>
	/// Called a friend in backend has score on leaderboard beat.
	/// </summary>
	/// <param name="strFriendId">Friend Id.</param>
	/// <param name="strChallengeId">Challenge name or Id.</param>
	public void OnScorePostedFriendBeat (string strFriendId, string strChallengeId)
	{
		if (m_backEndFriends != null)
		{
			m_backEndFriends.SetScoreBeat(strFriendId, strChallengeId);
		}
	}

	/// <summary>
	/// Called a friend in backend has score on leaderboard beat.
	/// </summary>
	/// <param name="strFriendId">Friend Id.</param>
	/// <param name="strChallengeId">Challenge name or Id.</param>
	public void OnPeriodicChallengeScoreFriendBeat(string strFriendId, string strChallengeId)
	{
		if (m_backEndFriends != null)
		{
			m_backEndFriends.SetScoreBeat(strFriendId, strChallengeId);
		}
	}

	/// <summary>
	/// Gets the friends.
	/// </summary>
	/// <returns>The friends.</returns>
	public BackEndFriends GetFriends ()
	{
		return m_backEndFriends;
	}

	// --------------- KNIGHT PROFILE ---------------
	//Usage: poll the downloaded profile state, or pass a callback, after requesting a profile.

	/// <summary>
	/// Requests the knight profile for the given player identifier.
	/// </summary>
	/// <param name="playerId">Player identifier.</param>
	/// <param name="OnKnightProfileReceivedCallback">On knight profile received callback.</param>
	public bool RequestKnightProfile (string playerId, System.Action<bool> OnKnightProfileReceivedCallback = null)
	{
		if (m_gameSparks != null && m_gameSparks.IsLoggedIn())
		{
			m_downloadedProfileState = KnightProfileState.Waiting;
			m_onKnightProfileReceivedCallb = OnKnightProfileReceivedCallback;
			m_gameSparks.RequestKnightProfile(playerId, OnRecieveKnightProfile);
		}

		// The return value is false whether or not a request was sent.
		return false;
	}

	public void OnRecieveKnightProfile (KnightProfile profile)
	{
		// Responses are dropped unless a request is waiting, so a response that arrives after
		// ClearDownloadedKnightProfile is ignored.
		if (m_downloadedProfileState == KnightProfileState.Waiting)
		{
			// A null profile counts as failure; the previously downloaded profile is left in
			// place.
			if (profile == null)
			{
				m_downloadedProfileState = KnightProfileState.Failure;
				if (m_onKnightProfileReceivedCallb != null)
				{
					m_onKnightProfileReceivedCallb(false);
				}
            }
			else
			{
				m_downloadedProfile = profile;
				m_downloadedProfileState = KnightProfileState.Success;
				if (m_onKnightProfileReceivedCallb != null)
				{
					m_onKnightProfileReceivedCallb(true);
				}
			}
		}
	}

	public KnightProfile GetDownloadedKnightProfile()
	{
		return m_downloadedProfile;
	}

	public KnightProfileState GetDownloadedKnightProfileState()
	{
		return m_downloadedProfileState;
	}

	public void ClearDownloadedKnightProfile()
	{
		m_downloadedProfileState = KnightProfileState.Idle;
		m_downloadedProfile = null;
	}

	/// <summary>
	/// Gets the player social name.
	/// </summary>
	/// <returns>The player social name.</returns>
	public string GetPlayerSocialName (bool includeGameSparksAccountName = false)
	{
		if (PTFacebook.IsLoggedIn() &&
			PTFacebook.UserName != null)
		{
			return PTFacebook.UserName;
		}

		if (m_playerSocialName == null || m_playerSocialName == string.Empty)
		{
			if (includeGameSparksAccountName)
			{
				string gsAccountName = GameSparksDisplayName;
				if (gsAccountName != null && gsAccountName != string.Empty)
				{
					return gsAccountName;
				}
			}
			return GameData.GetInstance().GetPlayerData().GetKnightName();
		}

		return m_playerSocialName;
	}

	// testing hooks
	public void TestGetGSDetails (ref string usrID, ref string isLoggedIn, ref string isAvailable, ref string displayName, ref string loginInfo)
	{
		usrID = m_gameSparks.UserID.ToString();
		isLoggedIn = m_gameSparks.IsLoggedIn().ToString();
		isAvailable = m_gameSparks.IsAvailable().ToString();
		displayName = m_gameSparks.UserDisplayName;

		if (m_attemptingLogin)
		{
			isLoggedIn = "Attempting login..." + m_requestedLoginType.ToString() + "(started " + System.DateTime.UtcNow.Subtract(m_timeLastLoginAttempt).TotalSeconds + " seconds ago)";
		}

		//Debug Condition to show states manually without logging
		loginInfo = "Succeeded: " + m_currentLoginType.ToString() + ", Requested: " + m_requestedLoginType.ToString() + " (Flags= " + m_networkAvailableFlags.ToString() + ")";
		if (m_loginRetryTimerActive)
		{
			System.TimeSpan trwl = (m_nextLoginAttemptTime - System.DateTime.UtcNow);
			loginInfo += "\nLogin retry in :" + string.Format("{0:D2}:{1:D2}", trwl.Minutes, trwl.Seconds);
		}

		if (!m_gameCenterAuthDone)
			loginInfo += "Waiting on GC! ";

		if (!m_facebookAuthDone)
			loginInfo += "Waiting on FB! ";
	}

	public void TestLogin ()
	{
		PTFacebook.Login();
	}

	public void TestLogout ()
	{
		PTFacebook.Logout();
	}

	public void TestGetFriends ()
	{
		m_backEndFriends.GetFriendsList();
	}

	public List<BackEndFriend> TestGetBackEndFriends ()
	{
		return m_backEndFriends.GetFriends();
	}

	public void MarkTestEventCompleted()
	{
		if (null != m_gameSparks)
		{
			m_gameSparks.MarkTestEventCompleted();
		}
	}

    public void RequestPendingRewards(System.Action<List<GSRewardsData>> onGSRewardsPendingAvailable)
    {
        if(null != m_gameSparks)
        {
            m_gameSparks.RequestPendingRewards(onGSRewardsPendingAvailable);
        }
    }

    /// <summary>
    /// Without a GameSparks manager the failure callback is called at once with the localized
    /// server-unavailable text.
    /// </summary>
    public void TryRemovingPendingRewards(GSRewardsData m_rewardsDataList, System.Action<string> onSuccess, System.Action<string> onFail)
    {
        if(null != m_gameSparks)
        {
            m_gameSparks.TryRemovingPendingRewards(m_rewardsDataList, onSuccess, onFail);
		}
		else
		{
			onFail(GameText.Get("STR_SERVER_NOT_AVAILABLE_1"));
		}
	}

	/// <summary>
	/// Gets the period challenge state for a specific date 
	/// </summary>
	/// <param name="periodicChallengeID">Periodic challenge ID to query</param>
	/// <param name="seed">Requested date expressed as a seed in YearMonthDay - 20160119 = Jan 19 2016 </param>
	/// <param name="onReceivedPCStateForSpecificDate">Received PC state for specific date callback returning the gs data package, 
	/// containing player median participation data </param>
	public void GetPCStateForSpecificDate(string periodicChallengeID, int seed, System.Action<GSData> onReceivedPCStateForSpecificDate)
	{
		if (null != m_gameSparks)
		{
			m_gameSparks.GetPCStateForSpecificDate(periodicChallengeID, seed, onReceivedPCStateForSpecificDate);
		}
	}

    /// <summary>
    /// Returns the friend-list entry marked as the local player, or null if none is marked or no
    /// friends object exists.
    /// </summary>
    public BackEndFriend GetPlayerFriendsEntry()
    {
        if (m_backEndFriends != null)
        {
            List<BackEndFriend> theSocialLadder = m_backEndFriends.GetFriends();
            for (int ii=0; ii<theSocialLadder.Count; ii++)
            {
                if (theSocialLadder[ii].bIsLocalPlayer)
                {
                    return theSocialLadder[ii];
                }
            }
        }

        return null;
    }

	private void OnPostScoreTimedOut(string postType)
	{
		//transient server failure
		//the most recently added post waiting for confirmation is the one that is moved to the retry list
		if (m_scorePostsWaitingForConfirmation.Count > 0)
		{
			// The timeout is matched by type against the newest waiting entry. If that entry is of
			// another type, nothing is moved.
			ScorePostData spd = m_scorePostsWaitingForConfirmation[m_scorePostsWaitingForConfirmation.Count - 1];

			if (spd.m_type.Equals(postType))
			{
				m_scorePostsWaitingForConfirmation.RemoveAt(m_scorePostsWaitingForConfirmation.Count - 1);
				spd.m_postAttemptCount++;
				// linear increment of the retry delay
				spd.m_timeBeforeRetrying = spd.m_postAttemptCount * (c_timeBeforeRetryingScorePostPerAttempt);

				m_scorePostsToRetry.Add(spd);
			}
		}
	}

	/// <summary>
	/// Confirms a post by score value alone: the first entry with that score is removed, searching
	/// the waiting list first and then the retry list. Returning right after the removal means
	/// enumeration never continues over the changed list.
	/// </summary>
	private void OnPostScoreSuccess(int score)
	{
		foreach (var spd in m_scorePostsWaitingForConfirmation)
		{
			if (spd.m_score == score)
			{
				m_scorePostsWaitingForConfirmation.Remove(spd);
				return;
			}
		}

		foreach (var spd in m_scorePostsToRetry)
		{
			if (spd.m_score == score)
			{
				m_scorePostsToRetry.Remove(spd);
				return;
			}
		}
	}

	/// <summary>
	/// Drops an attempt using the same score-value match and search order as OnPostScoreSuccess.
	/// </summary>
	private void OnRemovePostScoreAttempt(int score)
	{
		foreach (var spd in m_scorePostsWaitingForConfirmation)
		{
			if (spd.m_score == score)
			{
				m_scorePostsWaitingForConfirmation.Remove(spd);
				return;
			}
		}

		foreach (var spd in m_scorePostsToRetry)
		{
			if (spd.m_score == score)
			{
				m_scorePostsToRetry.Remove(spd);
				return;
			}
		}
	}

	/// <summary>
	/// Prevents the connection of banned users.
	/// </summary>
	public void FlagAsBanned ()
	{
		m_playerIsFlaggedAsBanned = true;

		UpdateBackEndSupported();
	}

	/// <summary>
	/// Sends the VIP level only while logged in; otherwise m_haveSetVIPLevel stays false.
	/// </summary>
	public void UpdateVIPLevel ()
	{
		if (GSManager.IsInstantiated() && GSManager.GetInstance().IsLoggedIn())
		{
			int level = GameData.GetInstance().GetPlayerData().GetVIPLevel();
			GSManager.GetInstance().SetVIPLevel(level);
            m_haveSetVIPLevel = true;
		}
	}

	public GameSparksLoginType GetCurrentLoginType()
    {
        return m_currentLoginType;
    }

    public void RequestMultiplayerOpponentList(System.Action<List<MultiplayerOpponentData>> onOpponentListReceived, List<string> specificOpponentIDs, List<string> difficultyList, int playerLevel, int playerWargearScore, int compatibleProfileVersion, List<string> playerIdNotInList)
    {
        if (GSManager.GetInstance() != null && GSManager.GetInstance().IsLoggedIn())
        {
            GSManager.GetInstance().RequestMultiplayerOpponentList(onOpponentListReceived, specificOpponentIDs, difficultyList, playerLevel, playerWargearScore, compatibleProfileVersion, playerIdNotInList);
        }
    }

    public void StartMultiplayerMatch(string opponentPlayerID, int opponentKnightLevel, int opponentWargearScore, int opponentRankpoints, int playerKnightLevel, int playerWargearScore, int playerProfileVersion, string playerKnightName, string opponentKnightName, int seasonIndex, string LeaderboardPartitionID)
    {
        if (null != GSManager.GetInstance() && GSManager.GetInstance().IsLoggedIn())
        {
            GSManager.GetInstance().StartMultiplayerMatch(opponentPlayerID, opponentKnightLevel, opponentWargearScore, opponentRankpoints, playerKnightLevel, playerWargearScore, playerProfileVersion, playerKnightName, opponentKnightName, seasonIndex, LeaderboardPartitionID);
        }
    }

    /// <summary>
    /// When not logged in, the callback is called at once with a null result and "no_connection";
    /// the AppsFlyer report is made only when logged in.
    /// </summary>
    public void StopMultiplayerMatch(string opponentPlayerID, bool playerWonMatch, System.Action<MultiplayerRankPointsChangeData, string> onReceivedRankPointsChanges)
    {
        if (null != GSManager.GetInstance() && GSManager.GetInstance().IsLoggedIn())
        {
            Analytics.GetCastedInstance().ReportMultiplayerMatchResultToAppsFlyer(playerWonMatch);

            GSManager.GetInstance().StopMultiplayerMatch(opponentPlayerID, playerWonMatch, onReceivedRankPointsChanges);
        }
        else
        {
            onReceivedRankPointsChanges(null, "no_connection");
        }
    }

    public void RequestValourCrateData(System.Action<ValourCrateData> onReceivedValourCrateData)
    {
        if (GSManager.GetInstance() != null && GSManager.GetInstance().IsLoggedIn())
        {
            GSManager.GetInstance().RequestValourCrateData(onReceivedValourCrateData);
        }
    }

    public void RequestMultiplayerMatchHistory(System.Action<List<MultiplayerMatchLog>> onMatchHistoryReceived)
    {
        if (GSManager.GetInstance() != null && GSManager.GetInstance().IsLoggedIn())
        {
            GSManager.GetInstance().RequestMultiplayerMatchHistory(onMatchHistoryReceived);
        }
    }

	// marks a login attempt as in progress
	void StartAttemptLoginState()
	{
		m_attemptingLogin = true;
		m_attemptingLoginTimer = 0.0f;
	}

	public void ReportInvalidOpponents(List<string> invalidOpponents)
	{
		// Only a non-empty list is reported, and only while logged in.
		if (GSManager.GetInstance() != null && GSManager.GetInstance().IsLoggedIn() && (invalidOpponents != null) && (invalidOpponents.Count > 0))
		{
			GSManager.GetInstance().ReportInvalidOpponents(invalidOpponents);
		}
	}

	/// <summary>
	/// Runs the coroutine on this object, which DontDestroyOnLoad keeps across scene loads.
	/// </summary>
	public void StartFacebookPaymentsCoroutine(System.Collections.IEnumerator coroutine)
	{
		StartCoroutine(coroutine);
    }

} // class BackEnd
