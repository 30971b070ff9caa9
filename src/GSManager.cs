/*
 * Runs the GameSparks client as one persistent Unity component that signs the player in and trades
 * game data with server event scripts. Init creates the single instance on a scene-surviving
 * object, hooks the SDK's authentication event and stores the app-wide callbacks, and Update then
 * reports each change in availability. Sign-in goes through device, shareable-ID, Facebook,
 * username/password or Google Play requests, and every username/password path ends in a Google
 * Play connect. Most other methods build a LogEventRequest, store the caller's callback in a
 * field, send through GSRequestTracker, and let a matching handler parse ScriptData and invoke
 * that field. Most features have a single callback slot, so a second request of the same kind sent
 * before the first reply replaces the receiver for both replies.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
 
using GameSparks.Api;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Api.Messages;
using GameSparks.Core;

/// <summary>
/// Only the instance built by Init is stored in s_instance, so a GSManager added to a scene any
/// other way is never returned by GetInstance.
/// </summary>
public class GSManager : MonoBehaviour
{
	/// <summary>
	/// Receives the new value of GS.Available each time Update sees it differ from the previous
	/// frame.
	/// </summary>
	public delegate void ActiveStatusChangedDelegate( bool isActive );
	/// <summary>
	/// Receives the kind of post that timed out: "Campaign" from OnScorePosted or
	/// "PeriodicChallenge" from the periodic challenge reply handler.
	/// </summary>
	public delegate void OnGSPostTimedOut( string scoreType );
	/// <summary>
	/// Receives the score echoed back in the server reply, or 0 when the reply's score field has no
	/// int value.
	/// </summary>
	public delegate void OnGSPostSuccess( int scorePosted );
	/// <summary>
	/// Receives the score of a post the server refused; the periodic challenge path passes -1 when
	/// the reply carries no score.
	/// </summary>
	public delegate void OnGSPostPrevented( int scorePosted );

	/// <summary>
	/// Assigned only inside Init, so GetInstance returns null and IsInstantiated returns false
	/// until Init has run.
	/// </summary>
	private static GSManager s_instance = null;
	
	/// <summary>
	/// Local sign-in flag set by the connect handlers and OnAuthenticationStateChange and cleared
	/// by LogOut; RequestFriends, PostScore, RequestLeaderboardData and the other guarded requests
	/// send nothing while it is false.
	/// </summary>
	private bool m_isLoggedIn;
	/// <summary>
	/// Set by each successful connect handler and never cleared by LogOut, so it records that a
	/// sign-in happened at some point since Start.
	/// </summary>
	private bool m_hasBeenLoggedIn = false;
	/// <summary>
	/// Set only by OnFBConnectSuccess; cleared by LogOut, by failed Facebook or device replies and
	/// at the start of the other sign-in requests.
	/// </summary>
	private bool m_connectedViaFB = false;
	/// <summary>
	/// Set only by OnGoogleConnectSuccess, so IsGameCenterConnected reports a successful Google
	/// Play connect; cleared by LogOut and at the start of the Facebook, device and unblocked
	/// username/password requests.
	/// </summary>
	private bool m_connectedViaGC = false;
	/// <summary>
	/// Placeholder text until SetUserCredentials or a display-name reply replaces it.
	/// </summary>
	private string m_userDisplayName = "[UNINITIALISED]";
	/// <summary>
	/// Placeholder until a connect reply or account-details reply supplies the real ID; leaderboard
	/// handlers compare entries against it to find the local player.
	/// </summary>
	private string m_userID = "[UNINITIALISED]";
	/// <summary>
	/// Availability seen on the previous frame; it starts false, so the first frame where
	/// GS.Available is true fires the active callback with true.
	/// </summary>
	private bool m_prevIsAvailable = false;
	/// <summary>
	/// False by default, which makes IsAvailable and IsLoggedIn report false and Reconnect do
	/// nothing until a caller sets IsSupported to true.
	/// </summary>
	private bool m_isSupported;
	
	/// <summary>
	/// Value ActivationStatus held before its latest assignment, kept so
	/// ActivationStatusHasJustChangedTo can detect a transition.
	/// </summary>
	private static GameSparksActivationStatus s_activationStatus_Last;
	private static GameSparksActivationStatus s_activationStatus;
	/// <summary>
	/// Name sent by the latest RequestChangeDisplayName; both reply handlers copy it into
	/// m_userDisplayName.
	/// </summary>
	private string m_tmpDisplayName = string.Empty;
	/// <summary>
	/// Written only through SetState: it becomes Authenticating on the SDK's authenticated event
	/// and Authenticated once account details arrive without errors.
	/// </summary>
	private GSState m_state;
	private System.Action< AuthenticationResponse > m_onFBSuccessCallback;
	private System.Action< AuthenticationResponse > m_onFBFailCallback;
	private System.Action< AuthenticationResponse > m_onDeviceSuccessCallback;
	private System.Action< AuthenticationResponse > m_onDeviceFailCallback;
	/// <summary>
	/// Set only by the first Init call; receives GS.Authenticated every time the SDK raises its
	/// authentication event.
	/// </summary>
	private System.Action< bool > m_authenticationUsingSavedGSTokenResult;
	/// <summary>
	/// Listener for availability changes, replaced by each Init call.
	/// </summary>
	private ActiveStatusChangedDelegate m_onActiveCallback;
    private System.Action< List<GSData> > m_onFriendsRecievedCallback;
    /// <summary>
    /// Receives (friend name, challenge ID) pairs for each overtaken friend; shared by PostScore
    /// and the periodic challenge score post, so the latest of those two calls decides the
    /// receiver.
    /// </summary>
    private System.Action< string, string > m_onScorePostedCallback;
    /// <summary>
    /// Single receiver for all three leaderboard views; both leaderboard reply handlers report
    /// here.
    /// </summary>
    private System.Action< List<LeaderboardUser> > m_onLeaderboardDataCallback;
    private System.Action< GSData > m_onSpecificPCRefreshStateReceived;
    /// <summary>
    /// One callback per periodic challenge ID, created on the first request; a new request for the
    /// same ID replaces that ID's callback while other IDs keep theirs.
    /// </summary>
    private Dictionary< string, System.Action< int, int, int, int > > m_onPeriodicChallengeRankReceivedCallbackDict;
    private System.Action< List< GSRewardsData > > m_onGSRewardsPendingAvailable;
    private System.Action< string > m_onRemovePendingRewardsSuccess;
    private System.Action< string > m_onRemovePendingRewardsFail;
    private System.Action< List< GSData > > m_onAllAvailablePeriodicChallengesReceived;

	public static GameSparksActivationStatus ActivationStatus
	{
		get { return s_activationStatus; }
		// Every assignment shifts the current status into s_activationStatus_Last, even when the
		// new value equals the old one.
		set { s_activationStatus_Last = s_activationStatus; s_activationStatus = value; }
	}
	/// <summary>
	/// True only right after an assignment that changed the status to eStatusToTest: setting A then
	/// B gives true for B, but assigning B again makes both fields B and the test false.
	/// </summary>
	public static bool ActivationStatusHasJustChangedTo( GameSparksActivationStatus eStatusToTest ) { return ( s_activationStatus_Last != s_activationStatus ) && ( eStatusToTest == s_activationStatus ); }

    public bool IsFacebookConnected { get { return m_connectedViaFB; } }
    public bool IsGameCenterConnected { get { return m_connectedViaGC; } }
    public bool HasBeenLoggedIn { get { return m_hasBeenLoggedIn; } }
	
	public bool IsSupported { get { return m_isSupported; } set { m_isSupported = value; } }
	private OnGSPostSuccess m_onPostScoreSuccess;
	private OnGSPostPrevented m_removePostScoreAttempt;
	private OnGSPostTimedOut m_onPostScoreTimedOut;

	public string UserDisplayName { get { return m_userDisplayName; } }
	public string UserID { get { return m_userID; } }
	
	public static bool IsInstantiated()
	{
		// Checks the stored singleton only; a component added outside Init does not count.
		return ( s_instance != null );
	}
	
	public static GSManager GetInstance()
	{
		return s_instance;
	}

    // Use this for initialization
	void Start()
	{
		// Start runs before the component's first Update, so these resets give the new instance a
		// logged-out state before its first availability check.
		m_isLoggedIn = false;
		m_hasBeenLoggedIn = false;
        m_connectedViaFB = false;
        m_prevIsAvailable = false;
    }

    // Update is called once per frame
	void Update()
	{
		// if the availability has changed since last frame
		if( m_prevIsAvailable != GS.Available )
		{
			// Cache new availability status
			m_prevIsAvailable = GS.Available;
			
			// If someone is listening to active status changes, inform them
			if( m_onActiveCallback != null )
			{
				// Fires once per change rather than every frame, so a listener registered after a
				// change only hears about the next one.
				m_onActiveCallback( GS.Available );
			}
		}
	}
	
	/// <summary>
	/// Must be called one and only one time.
	/// </summary>
	/// <param name="onActiveCallback">Ticking delegate to be informed when availability changes.</param>
	public static void Init(	System.Action< GameSparks.Api.Messages.GSMessage > gamesparksMessageCallback, 
								ActiveStatusChangedDelegate onActiveCallback, 
								OnGSPostTimedOut onPostScoredTimedOut, 
								OnGSPostSuccess onPostScoreSuccess, 
								OnGSPostPrevented onRemovePostScoreAttempt,
								System.Action< bool > authenticationUsingSavedGSTokenResult )
	{
		// Only the first call builds the scene object; later calls skip this block, keep the
		// saved-token callback from the first call, and only replace the message handler and the
		// callbacks below.
		if( s_instance == null )
		{
			// A fresh object holds both this manager and the SDK's Unity component, so they share
			// one lifetime.
			GameObject go = new GameObject( "[GameSparks]" );
			go.AddComponent< GSManager >();
			go.AddComponent< GameSparksUnity >();
			// Keeps the object across scene loads so the singleton, its flags and its pending
			// callbacks survive level changes.
			DontDestroyOnLoad( go );
			// Read back from the object rather than from AddComponent's return value; the result
			// is the component added just above.
			s_instance = go.GetComponent< GSManager >();
            // Subscribed inside the first-call block, so the handler runs once per SDK
            // authentication event no matter how often Init is called.
            GS.GameSparksAuthenticated += new System.Action<string>( s_instance.OnAuthenticationStateChange );

			s_instance.m_authenticationUsingSavedGSTokenResult = authenticationUsingSavedGSTokenResult;
		}

        // Replaced on every call, so the most recent Init decides where every incoming GameSparks
        // message goes.
        GSMessageHandler._AllMessages = gamesparksMessageCallback;

		// These four callbacks are overwritten on each call; passing null removes the listener.
		s_instance.m_onActiveCallback = onActiveCallback;
		s_instance.m_onPostScoreTimedOut = onPostScoredTimedOut;
		s_instance.m_onPostScoreSuccess = onPostScoreSuccess;
		s_instance.m_removePostScoreAttempt = onRemovePostScoreAttempt;
	}

    /// <summary>
    /// The SDK's string argument is ignored; the live GS.Authenticated value drives every step
    /// here.
    /// </summary>
    private void OnAuthenticationStateChange( string str )
	{
		// Mirrors the SDK state, so an SDK-side sign-in also marks the manager logged in and a
		// lost one clears the flag.
		m_isLoggedIn = GS.Authenticated;

		if( m_authenticationUsingSavedGSTokenResult != null )
		{
			// Called for both outcomes, letting the caller know whether a saved session restored a
			// login.
			m_authenticationUsingSavedGSTokenResult( GS.Authenticated );
		}
		
		// Only a positive state goes on to fetch the user ID; an unauthenticated event leaves
		// m_state unchanged.
		if( GS.Authenticated )
		{
			SetState( GSState.Authenticating );
			RequestAccountDetails();
		}
	}
	
	/// <summary>
	/// Plain assignment behind an equality check; nothing else runs when the state changes.
	/// </summary>
	void SetState( GSState newState )
	{
		if(  newState != m_state )
		{
			m_state = newState;
		}
	}

	void RequestAccountDetails()
	{
		// An empty account-details request asks for the signed-in player's own details.
		AccountDetailsRequest request = new AccountDetailsRequest();

        // The reply goes to OnAccountDetailsResponse, which completes the step from Authenticating
        // to Authenticated.
        GSRequestTracker.Send< AccountDetailsRequest, AccountDetailsResponse >( request, OnAccountDetailsResponse );
    }
	
	void OnAccountDetailsResponse( AccountDetailsResponse response )
	{
		// On an error reply the state stays Authenticating and m_userID keeps its previous value.
		if( response.HasErrors == false )
		{
            m_userID = response.UserId;

            SetState( GSState.Authenticated );
		}
	}

    /// <summary>
    /// Callbacks for the shareable-ID device connect, kept apart from the plain device connect
    /// slots so the two flows do not overwrite each other's receivers.
    /// </summary>
    private System.Action<AuthenticationResponse> m_onDeviceConnectionRequestSuccess;
    private System.Action<AuthenticationResponse> m_onDeviceConnectionRequestFail;
    public void DeviceConnectionRequestWithShareableID(System.Action<AuthenticationResponse> onSuccess,
                                                       System.Action<AuthenticationResponse> onFail,
                                                       string deviceId)
    {
        // store callbacks
        m_onDeviceConnectionRequestSuccess = onSuccess;
        m_onDeviceConnectionRequestFail = onFail;

        DeviceConnectRequestWithCustomDeviceID request = new DeviceConnectRequestWithCustomDeviceID();
        // The caller's deviceId and the SDK's reported OS are sent as raw request parameters.
        request.setParam("deviceId", deviceId);
        request.setParam("deviceOS", GS.GSPlatform.DeviceOS);
        GSRequestTracker.Send<PTGooglePlayConnectRequest, AuthenticationResponse>(request,
                                                                             OnDeviceConnectWithShareableIDSuccess,
                                                                             OnDeviceConnectWithShareableIDFail);
    }
    /// <summary>
    /// Marks the session logged in for any reply, but copies credentials and calls back only when
    /// both the response and the stored success callback exist.
    /// </summary>
    public void OnDeviceConnectWithShareableIDSuccess(AuthenticationResponse response)
    {
        m_isLoggedIn = true;
        m_hasBeenLoggedIn = true;

        if (response != null && m_onDeviceConnectionRequestSuccess != null)
        {
            SetUserCredentials( response );

            m_onDeviceConnectionRequestSuccess(response);
        }
    }
    /// <summary>
    /// A null response or a missing callback is dropped without any state change.
    /// </summary>
    public void OnDeviceConnectWithShareableIDFail(AuthenticationResponse response)
    {
        if (response != null && m_onDeviceConnectionRequestFail != null)
        {
            m_onDeviceConnectionRequestFail(response);
        }
    }

    // gpg link attempt
    private System.Action<AuthenticationResponse> m_onGoogleConnectSuccess;
    /// <summary>
    /// These two slots are also filled by UsernamePasswordAuthenticationRequest, so that flow's
    /// final Google Play connect reports to the same caller callbacks.
    /// </summary>
    private System.Action<AuthenticationResponse> m_onGoogleConnectFail;
    /// <summary>
    /// Null arguments keep the previously stored callbacks, which lets the blocked and exception
    /// paths call this with no arguments and reuse what was just stored.
    /// </summary>
    private void GooglePlayConnectionRequest( System.Action< AuthenticationResponse > onSuccess = null, System.Action< AuthenticationResponse > onFail = null )
    {
        // store callbacks
        if (onSuccess != null) m_onGoogleConnectSuccess = onSuccess;
        if (onFail != null) m_onGoogleConnectFail = onFail;

        // The server auth code arrives asynchronously in GoogleAuthCodeReceived.
        PTGPGServicesManager.GetInstance().RequestServerAuthCode(GoogleAuthCodeReceived);
    }

    void GoogleAuthCodeReceived(bool success, string authCode)
    {
        // The request object is created even on failure, but only a successful code is sent to the
        // server.
        PTGooglePlayConnectRequest request = new PTGooglePlayConnectRequest();
        if (success)
        {
            request.setParam("code", authCode);
            request.setParam("redirectUri", "http://www.studio.example/oauth2callback");
            // All parameters go out as strings; switchIfPossible is "true" while the two scope
            // flags are "false".
            request.setParam("switchIfPossible", "true");
            request.setParam("googlePlusScope", "false");
            request.setParam("profileScope", "false");
            // The account display name comes from the local Google Play player name.
            request.setParam("displayName", PTGPGServicesManager.GetInstance().GetLocalPlayerName());

            GSRequestTracker.Send< PTGooglePlayConnectRequest, AuthenticationResponse >( request, OnGoogleConnectSuccess, OnGoogleConnectFail );
        }
        else
        {
            // A failed code request never reaches the server and goes straight to the fail handler
            // with a null response.
            OnGoogleConnectFail(null);
        }
    }

    /// <summary>
    /// Connection flags are set even when the response or callback is null; only the credential
    /// copy and callback need both.
    /// </summary>
    public void OnGoogleConnectSuccess(AuthenticationResponse response)
    {
        m_connectedViaGC = true;
        m_isLoggedIn = true;
        m_hasBeenLoggedIn = true;

        if (response != null && m_onGoogleConnectSuccess != null)
        {
            SetUserCredentials(response);

            m_onGoogleConnectSuccess(response);
        }

        //if ACTUALLY, previously NOT logged in (as auto login gave username-password contact), then update username-password details.
        if (m_upAuthLoggedIn && GameData.GetInstance() != null && GameData.GetInstance().GetSettings() != null)
        {
            // Runs only when a username/password login succeeded earlier and game settings exist:
            // the account's password is replaced, and OnChangePasswordSuccess then blocks later
            // username/password logins.
            ChangeUserDetailsRequest request = new ChangeUserDetailsRequest();
            // Guid.NewGuid yields a new random value each call, and the resulting password is not
            // kept anywhere in this class.
            request.SetNewPassword(Guid.NewGuid().ToString());

            // Both outcomes land in handlers that only read the reply; the caller's callbacks are
            // not involved.
            GSRequestTracker.Send<ChangeUserDetailsRequest, ChangeUserDetailsResponse>(request, OnChangePasswordSuccess, OnChangePasswordFailed);
        }
    }

    /// <summary>
    /// Calls back only when a fail callback is stored; the callback receives the raw response,
    /// which is null when the auth code request failed.
    /// </summary>
    public void OnGoogleConnectFail(AuthenticationResponse response)
    {
        if (m_onGoogleConnectFail != null)
        {
            if (response != null && response.HasErrors)
            {
                string str = response.Errors.GetString("error");
            }

            m_onGoogleConnectFail(response);
        }
    }
	
	/// <summary>
	/// Credentials of the latest username/password attempt, kept so the registration path and the
	/// login retry after registration can resend them.
	/// </summary>
	private string m_upAuthUsername;
	private string m_upAuthPassword;
	private string m_upAuthDisplayName;
	/// <summary>
	/// Cleared at the start of every unblocked username/password request; the registration branch
	/// in the fail handler runs only if it is true when that reply is handled.
	/// </summary>
	private bool m_upAuthRegisterIfNotFound;
	/// <summary>
	/// Set when a username/password login reply arrives; OnGoogleConnectSuccess uses it to decide
	/// whether to replace the password.
	/// </summary>
	private bool m_upAuthLoggedIn;
	
	private System.Action< AuthenticationResponse > m_onUsernamePasswordAuthSuccessCallback;
	private System.Action< AuthenticationResponse > m_onUsernamePasswordAuthFailCallback;
	public void UsernamePasswordAuthenticationRequest( System.Action< AuthenticationResponse > onSuccess, System.Action< AuthenticationResponse > onFail, string userName, string password, string displayName, bool registerIfNotFound = true )
	{
		// store callbacks
		m_onGoogleConnectSuccess = onSuccess;
		// The callbacks go into the Google slots as well as the username/password slots, because
		// every path here ends in a Google Play connect that reports through the Google slots.
		m_onGoogleConnectFail = onFail;

        if (GameData.GetInstance() != null)
        {
            GameDataSettings gs = GameData.GetInstance().GetSettings();
            // Once a Google account upgrade has set BlockUsernamePasswordAuth, the login is
            // skipped entirely and only Google Play is connected, using the callbacks just stored.
            if (gs != null && gs.BlockUsernamePasswordAuth )
            {
                GooglePlayConnectionRequest();
                return;
            }
        }
		
		// Reset only after the block check, so the blocked path leaves the current login flags as
		// they are.
		m_isLoggedIn = false;
		m_upAuthLoggedIn = false;
        m_connectedViaFB = false;
        m_connectedViaGC = false;
		
		m_upAuthRegisterIfNotFound = false;
		
		// Stored after the block check, so the blocked path never changes these slots.
		m_onUsernamePasswordAuthSuccessCallback = onSuccess;
		m_onUsernamePasswordAuthFailCallback = onFail;

        // compute hash
        if (password == null)
        { 
            // With no password given, one is derived from the user name: SHA-256 of its UTF-8
            // bytes written as uppercase hex with the dashes removed, 64 characters; e.g. hash
            // bytes 0xAB 0x01 become "AB-01" and then "AB01". The same user name therefore always
            // gives the same password.
            using (SHA256Managed sha = new SHA256Managed())
            {
                byte[] textData = System.Text.Encoding.UTF8.GetBytes(userName);
                byte[] hash = sha.ComputeHash(textData);
                password = BitConverter.ToString(hash).Replace("-", string.Empty);
            }
        }

        // Kept in fields so the fail and registration handlers can reuse exactly what was sent.
        m_upAuthUsername = userName;
		m_upAuthPassword = password;
		m_upAuthDisplayName = displayName;
		
		// Any exception while building or sending the request falls back to a Google Play connect
		// with the stored callbacks.
		try
		{
			AuthenticationRequest authRequest = new AuthenticationRequest();
			authRequest.SetUserName( m_upAuthUsername );
			authRequest.SetPassword( m_upAuthPassword );

            GSRequestTracker.Send<AuthenticationRequest, AuthenticationResponse>(authRequest, OnUsernamePasswordConnectSuccess, OnUsernamePasswordConnectFail);
        }
		catch
		{
            GooglePlayConnectionRequest();
        }
	}
	
	/// <summary>
	/// Every reply, even one with errors, sets the logged-in flags; because the Google Play connect
	/// below always follows and shares the success callback, the caller's success callback can be
	/// called twice.
	/// </summary>
	void OnUsernamePasswordConnectSuccess( AuthenticationResponse response )
	{
		m_isLoggedIn = true;
		m_upAuthLoggedIn = true;
		m_hasBeenLoggedIn = true;
		
		if( response != null )
		{
			// An error reply is only read; no callback runs for it here, but the Google connect
			// below still does.
			if( response.HasErrors )
			{
				string str = response.Errors.GetString("error");
			}
			else
			{
                SetUserCredentials( response );
				if( m_onUsernamePasswordAuthSuccessCallback != null )
				{
					m_onUsernamePasswordAuthSuccessCallback( response );
				}
			}
		}

        // Passes the stored Google callbacks back in, which leaves those slots unchanged.
        GooglePlayConnectionRequest( m_onGoogleConnectSuccess, m_onGoogleConnectFail );
    }
	
	void OnUsernamePasswordConnectFail( AuthenticationResponse response )
	{
		// Only m_isLoggedIn is cleared; the connection flags were already reset when the request
		// was made.
		m_isLoggedIn = false;
		
		if( response != null )
		{
			bool isUnregisteredUser = false;
			if( response.HasErrors )
			{
				// A not-found account is detected by the text UNRECOGNISED anywhere in the error
				// JSON.
				isUnregisteredUser = response.Errors.JSON.Contains("UNRECOGNISED");
			}
			
			if( m_upAuthRegisterIfNotFound == true && isUnregisteredUser )
			{
				// Cleared before sending, so a second unrecognised reply cannot start another
				// registration.
				m_upAuthRegisterIfNotFound = false;
				RegistrationRequest authRequest = new RegistrationRequest();
				authRequest.SetUserName( m_upAuthUsername );
				authRequest.SetPassword( m_upAuthPassword );
				authRequest.SetDisplayName( m_upAuthDisplayName );

                GSRequestTracker.Send<RegistrationRequest, RegistrationResponse>(authRequest, OnUsernamePasswordRegistrationSuccess, OnUsernamePasswordRegistrationFail);
            }
			else if( m_onUsernamePasswordAuthFailCallback != null )
			{
				// The caller's fail callback gets the raw response when registration is not
				// attempted.
				m_onUsernamePasswordAuthFailCallback( response );
			}
		}
		
		// The Google Play connect runs even after a failure or while a registration request is
		// still pending.
		GooglePlayConnectionRequest( m_onGoogleConnectSuccess, m_onGoogleConnectFail );
    }
	
	/// <summary>
	/// The caller's fail callback always receives null here, never the registration response.
	/// </summary>
	void OnUsernamePasswordRegistrationFail( RegistrationResponse response )
	{
		if( response != null && response.HasErrors )
        {
			string str = response.Errors.GetString("error");
		}
		
		if( m_onUsernamePasswordAuthFailCallback != null )
		{
			m_onUsernamePasswordAuthFailCallback( null );
		}
    }
	
	/// <summary>
	/// On a clean reply the login is retried with the stored credentials and registration disabled;
	/// a reply with errors but no stored fail callback falls through to the same retry.
	/// </summary>
	void OnUsernamePasswordRegistrationSuccess( RegistrationResponse response )
	{
		if( response != null && response.HasErrors )
        {
			string str = response.Errors.GetString("error");
            if ( m_onUsernamePasswordAuthFailCallback != null )
            {
			    m_onUsernamePasswordAuthFailCallback( null );
                // The return sits inside the callback check, so only a present fail callback stops
                // the retry below.
                return;
            }
        }
		
        // local user has been regestered, may as well auth
        UsernamePasswordAuthenticationRequest( m_onUsernamePasswordAuthSuccessCallback, m_onUsernamePasswordAuthFailCallback, m_upAuthUsername, m_upAuthPassword, m_upAuthDisplayName, false );
    }

    /// <summary>
    /// On a clean reply this install becomes tied to Google Play: later username/password requests
    /// go straight to Google, and the local Google player ID is saved alongside the flag.
    /// </summary>
    private void OnChangePasswordSuccess(ChangeUserDetailsResponse response)
    {
        if (response != null)
        {
            if (response.HasErrors)
            {
                string str = response.Errors.GetString("error");
            }
            else
            {
                if (GameData.GetInstance() != null)
                {
                    GameDataSettings gs = GameData.GetInstance().GetSettings();
                    if (gs != null && PTGPGServicesManager.GetInstance() != null)
                    {
                        // Both settings are written only when the Google Play services manager
                        // exists.
                        gs.BlockUsernamePasswordAuth = true;
                        gs.GPIDOnAccountUpgrade = PTGPGServicesManager.GetInstance().GetLocalPlayerID();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Errors are only read; the block flag stays unset, so the next username/password login
    /// followed by a successful Google connect tries the password change again.
    /// </summary>
    private void OnChangePasswordFailed(ChangeUserDetailsResponse response)
    {
        if (response != null && response.HasErrors)
        {
            string str = response.Errors.GetString("error");
        }
    }

    /// <summary>
    /// Clears the login flags before sending, so IsLoggedIn reads false until the reply arrives.
    /// </summary>
    public void FacebookConnectionRequest( string accessToken, System.Action< AuthenticationResponse > onSuccess = null, System.Action< AuthenticationResponse > onFail = null )
    {
        m_isLoggedIn = false;
        m_connectedViaFB = false;
        m_connectedViaGC = false;

        // store callbacks
        m_onFBSuccessCallback = onSuccess;
		m_onFBFailCallback = onFail;

        FacebookConnectRequest request = new FacebookConnectRequest().SetAccessToken( accessToken );
        // Asks the server to switch to the player already linked to this Facebook account when
        // there is one.
        request.SetSwitchIfPossible( true );

        GSRequestTracker.Send< FacebookConnectRequest, AuthenticationResponse >( request, OnFBConnectSuccess, OnFBConnectFail );
    }
	
	/// <summary>
	/// Same shape as the Facebook request but with no token; the reply handlers differ in how they
	/// treat errors.
	/// </summary>
	public void DeviceConnectionRequest( System.Action< AuthenticationResponse > onSuccess = null, System.Action< AuthenticationResponse > onFail = null )
	{
		m_isLoggedIn = false;
        m_connectedViaFB = false;
        m_connectedViaGC = false;

        // store callbacks
        m_onDeviceSuccessCallback = onSuccess;
		m_onDeviceFailCallback = onFail;
        
        DeviceAuthenticationRequest authRequest = new DeviceAuthenticationRequest();
        GSRequestTracker.Send<DeviceAuthenticationRequest, AuthenticationResponse>( authRequest, OnDeviceConnectSuccess, OnDeviceConnectFail );
	}
	
	/// <summary>
	/// Flags are set for every reply, including one with errors; credentials and the success
	/// callback follow only a clean response.
	/// </summary>
	void OnFBConnectSuccess( AuthenticationResponse response )
	{
        m_connectedViaFB = true;
		m_isLoggedIn = true;
		m_hasBeenLoggedIn = true;
		
		if( response != null )
		{
			if( response.HasErrors )
			{
                string str = response.Errors.GetString("error");
            }
			else
			{
                // update details.
                SetUserCredentials( response );

				if( m_onFBSuccessCallback != null )
				{
					m_onFBSuccessCallback( response );
				}
			}
		}
	}
	
	/// <summary>
	/// The fail callback runs only for a non-null reply without errors; a reply with errors reaches
	/// no callback.
	/// </summary>
	void OnFBConnectFail( AuthenticationResponse response )
	{
        m_connectedViaFB = false;
		m_isLoggedIn = false;
		if( response != null )
		{
			if( response.HasErrors )
			{
                string str = response.Errors.GetString("error");
            }
			else if( m_onFBFailCallback != null )
			{
				m_onFBFailCallback( response );
			}
		}
	}

    /// <summary>
    /// Flags are set for any reply; only a clean, non-null response copies credentials and calls
    /// back.
    /// </summary>
    void OnDeviceConnectSuccess(AuthenticationResponse response)
    {
        m_connectedViaFB = false;
        m_isLoggedIn = true;
        m_hasBeenLoggedIn = true;
        
        if(response != null)
        {
            if( response.HasErrors )
            {
                string str = response.Errors.GetString("error");
            }
			else
			{
                SetUserCredentials( response );
                if( m_onDeviceSuccessCallback != null )
				{
					m_onDeviceSuccessCallback( response );
				}
			}
        }
    }
        
    /// <summary>
    /// Unlike the Facebook fail handler, this calls the fail callback for any non-null reply, with
    /// or without errors.
    /// </summary>
    void OnDeviceConnectFail(AuthenticationResponse response)
    {
        m_connectedViaFB = false;
        m_isLoggedIn = false;
        
        if(response != null)
        {
            if( response.HasErrors )
            {
                string str = response.Errors.GetString("error");
            }
            
            if( m_onDeviceFailCallback != null )
            {
                m_onDeviceFailCallback( response );
            }
        }
    }

	/// <summary>
	/// Does nothing unless the SDK instance exists and IsAvailable is true, which also needs
	/// IsSupported.
	/// </summary>
	public void Reconnect()
	{
		if( GS.Instance != null && IsAvailable() == true )
		{
			GS.Reconnect();
        }
	}

	/// <summary>
	/// Clears the local flags first, then drops the SDK connection when an SDK instance exists.
	/// </summary>
	public void Disconnect()
    {
        LogOut();
		if( GS.Instance != null )
		{
			GS.Disconnect();
		}
	}

	/// <summary>
	/// Only local flags change; the SDK session and m_hasBeenLoggedIn stay as they are, so
	/// IsAuthenticated can still report true.
	/// </summary>
	public void LogOut()
    {
		m_isLoggedIn = false;
        m_connectedViaFB = false;
        m_connectedViaGC = false;
    }

    /// <summary>
    /// Reports false whenever IsSupported is false, whatever the SDK says.
    /// </summary>
    public bool IsAvailable()
    {
		if( m_isSupported == true )
		{
			return GS.Available;
		}
		return false;
	}
	
	/// <summary>
	/// All three checks must pass; the local flag alone is not enough when the SDK is unavailable
	/// or the platform is marked unsupported.
	/// </summary>
	public bool IsLoggedIn()
    {
		if( m_isSupported == false ) return false;
		if( IsAvailable() == false ) return false;
        return m_isLoggedIn;
    }
	
	/// <summary>
	/// Reads the SDK directly, so it ignores IsSupported and LogOut.
	/// </summary>
	public bool IsAuthenticated()
	{
		return GS.Authenticated;
	}

    /// <summary>
    /// Needs GameData and its player data whenever the server has no display name, because the
    /// knight name is used instead and pushed back to the server.
    /// </summary>
    void SetUserCredentials(AuthenticationResponse response)
    {
        if (string.IsNullOrEmpty( response.DisplayName ) == false)
        {
            m_userDisplayName = response.DisplayName;
        }
        else
        {
            // take the knight name!
            m_userDisplayName = GameData.GetInstance().GetPlayerData().GetKnightName();

            // update it on the server too!
            RequestChangeDisplayName(m_userDisplayName);
		}
		
		// The user ID is taken from the response in both branches.
		m_userID = response.UserId;
	}
    /// <summary>
    /// Only one pending name is tracked; if two changes overlap, both replies apply the later name.
    /// </summary>
    public void RequestChangeDisplayName( string strNewName )
    {
        m_tmpDisplayName = strNewName;
		ChangeUserDetailsRequest request = new ChangeUserDetailsRequest();
		request.SetDisplayName( strNewName );
        GSRequestTracker.Send<ChangeUserDetailsRequest, ChangeUserDetailsResponse>( request, OnDetailsChangedSuccess, OnDetailsChangedFail );
    }

    /// <summary>
    /// Sends nothing and never calls back while m_isLoggedIn is false; the callback is stored only
    /// when a request goes out.
    /// </summary>
    public void RequestFriends(string strFacebookID, string strFacebookName, string strGameCenterID, string strGameCenterName, List<string> gcFriendIDs, System.Action< List< GSData > > callback = null)
    {
        if (m_isLoggedIn == true)
        {
            m_onFriendsRecievedCallback = callback;

            LogEventRequest request = new LogEventRequest();
            request.SetEventKey("GetFriends");
            request.SetEventAttribute("facebookId", strFacebookID);
            request.SetEventAttribute("facebookName", strFacebookName);
            request.SetEventAttribute("gameCenterId", strGameCenterID);
            request.SetEventAttribute("gameCenterName", strGameCenterName);
            request.SetEventAttribute("gameCenterFriendIds", gcFriendIDs );
            // Display name, level and gear rating come from local player data, so GameData must
            // exist when logged in.
            request.SetEventAttribute("displayName", GameData.GetInstance().GetPlayerData().GetKnightName());
            request.SetEventAttribute("level", GameData.GetInstance().GetPlayerData().GetCurrentLevel() );
            request.SetEventAttribute("gearRating", GameData.GetInstance().GetPlayerData().GetPlayerKnightGearScore() );
            // The avatar attribute is sent as 0 by every request in this class that includes it.
            request.SetEventAttribute("avatar", 0);
            
            GSRequestTracker.Send<LogEventRequest, LogEventResponse>(request, OnRecievedFriends);
        }
    }

    /// <summary>
    /// Passes null when the reply has errors, no script data or no friends key; an existing stored
    /// callback is called in every case.
    /// </summary>
    public void OnRecievedFriends( LogEventResponse response )
    {
        List<GSData> friendsList = null;
        if (response.ScriptData != null  &&
            (response.HasErrors == false) &&
            response.ScriptData.ContainsKey( "friends" ) == true)
        {
            friendsList = response.ScriptData.GetGSDataList("friends");
        }

        if (m_onFriendsRecievedCallback != null)
        {
            m_onFriendsRecievedCallback(friendsList);
        }
    }
	
	void OnDetailsChangedSuccess( ChangeUserDetailsResponse response )
    {
        // Adopts the requested name on success.
        m_userDisplayName = m_tmpDisplayName;
    }
	
	void OnDetailsChangedFail( ChangeUserDetailsResponse response )
    {
        // The failure path adopts the requested name too, so the local name changes whatever the
        // server decides.
        m_userDisplayName = m_tmpDisplayName;
    }
    
    public void SetPlayerLanguage(string strLanguage)
    {
        // Skipped while logged out; no reply handler runs then.
        if (m_isLoggedIn == true)
        {
            LogEventRequest request = new LogEventRequest();
            request.SetEventKey("SetPlayerLanguage");
            request.SetEventAttribute("playerLanguage", strLanguage);
            GSRequestTracker.Send<LogEventRequest, LogEventResponse>(request, OnPlayerLanguageSet);
        }
    }
    
    /// <summary>
    /// Both SetPlayerLanguage and SetClientVersion route their replies here; only a reply with a
    /// playerLanguageSegment key is parsed, and Enum.Parse throws if the segment is not a
    /// PTLanguage name.
    /// </summary>
    private void OnPlayerLanguageSet(LogEventResponse response)
    {
        if ((response.ScriptData == null) || (response.HasErrors == true))
        {
            return;
        }
        if (response.ScriptData.ContainsKey("playerLanguageSegment") == true)
        {
            string segment = response.ScriptData.GetString("playerLanguageSegment");
            // The parsed value is kept in a local only; no field or callback receives it.
            PTLanguage language = (PTLanguage)Enum.Parse(typeof(PTLanguage), segment);
        }
    }

    public void SetClientVersion(string clientVersion)
    {
        if (m_isLoggedIn == true)
        {
            LogEventRequest request = new LogEventRequest();
            request.SetEventKey("SetLastClientVersion");
            request.SetEventAttribute("version", clientVersion);
            // The reply goes to the language handler, which does nothing unless the reply holds a
            // playerLanguageSegment key.
            GSRequestTracker.Send<LogEventRequest, LogEventResponse>(request, OnPlayerLanguageSet);
        }
    }

    private void OnClientVersionSet(LogEventResponse response)
    {
    }

    /// <summary>
    /// Joins level and challenge IDs with an underscore, e.g. level "L1" and challenge "C2" give
    /// "L1_C2", the format ParseLevelAndChallengeStringIDFromFriendBeaten splits.
    /// </summary>
    public static string MakeLeaderboardStringID(GameDataChallenge chal)
    {
        return (chal.GetLevel().GetID() + "_" + chal.GetID());
    }

    /// <summary>
    /// Splits at the first underscore: "L1_C2" gives "L1" and "C2", "A_B_C" gives "A" and "B_C",
    /// and "PC_X" gives a null level with challenge "X"; with no underscore, or one at index 0,
    /// both outputs are empty strings. The input must not be null.
    /// </summary>
    public static void ParseLevelAndChallengeStringIDFromFriendBeaten( string strOnlineChallengeId, out string strLevelId, out string strChallengeId )
    {
        int iLevelLen = strOnlineChallengeId.IndexOf("_", 0);
        if (iLevelLen > 0)
        {
            strLevelId = strOnlineChallengeId.Substring( 0, iLevelLen );
            strChallengeId = strOnlineChallengeId.Substring( iLevelLen + 1, strOnlineChallengeId.Length - ( iLevelLen + 1 ) );

            if (strLevelId.Equals("PC"))
            {
                strLevelId = null;
            }
        }
        else
        {
            strLevelId = strChallengeId = string.Empty;
        }
    }

    /// <summary>
    /// Walks every chapter, each level in it and each of that level's challenges, collecting best
    /// scores of Story and Challenge challenges that have no special mission and at least one star.
    /// </summary>
    public void SyncLeaderboards()
    {
        GameData gd = GameData.GetInstance();
        int nChapters = gd.GetNumChapters();
        List<string> lbIDs = new List<string>();
        List<int> lbIntegerScores = new List<int>();

        for (int iCh = 0; iCh < nChapters; ++iCh)
        {
            GameDataChapter chapter = gd.GetChapter( iCh );
            int nLevelsInChapter = chapter.GetNumLevels();
            for (int iL = 0; iL < nLevelsInChapter; ++iL)
            {
                // The chapter maps its local level position to a global level index before the
                // level is fetched.
                int iLevelIndex = chapter.GetLevelIndex( iL );
                GameDataLevel level = gd.GetLevel( iLevelIndex );

                List<GameDataChallenge> challenges = level.GetChallenges();
                foreach (GameDataChallenge gdc in challenges)
                {
                    if (gdc.GetChallengeType() == EChallengeType.Story || gdc.GetChallengeType() == EChallengeType.Challenge)
                    {
                        if (gdc.GetSpecialMissionType() == SpecialMissionType.None && gdc.GetBestStars() > 0)
                        {
                            string id = GSManager.MakeLeaderboardStringID( gdc );
                            // IDs and scores are added together, so index i in both lists
                            // describes the same leaderboard; the server receives them as two
                            // parallel lists.
                            lbIDs.Add(id);
                            lbIntegerScores.Add( gdc.GetBestScore() );
                        }
                    }
                }
            }
        }

        // Nothing is sent when no challenge qualified.
        if (lbIntegerScores.Count > 0)
        {
            LogEventRequest request = new LogEventRequest();
            request.SetEventKey("SyncLeaderboards");
            request.SetEventAttribute("scores", lbIntegerScores);
            request.SetEventAttribute("leaderboards", lbIDs);
            request.SetEventAttribute("level", GameData.GetInstance().GetPlayerData().GetCurrentLevel() );
            request.SetEventAttribute("avatar", 0);
            GSRequestTracker.Send<LogEventRequest, LogEventResponse>(request, EmptyResponseCallback);
        }
    }

    /// <summary>
    /// Shared sink for requests whose replies need no handling.
    /// </summary>
    private void EmptyResponseCallback(LogEventResponse response)
    {
    }

    /// <summary>
    /// Sends regardless of login state; the stats are filled from the local player and serialised
    /// into a GSRequestData under knightStats, next to the caller's encoded state.
    /// </summary>
    public void SendKnightProfile(string base64EncodedKnightStateXML, int knightLevel, int wargearScore)
    {
        LogEventRequest request = new LogEventRequest();
        request.SetEventKey("SendKnightProfile");
        request.SetEventAttribute("knightState", base64EncodedKnightStateXML);
        
        KnightProfileStats knightStats = new KnightProfileStats();
        knightStats.PopulateForLocalPlayer();
        GSRequestData profileData = new GSRequestData();
        knightStats.Serialise( profileData );
        request.SetEventAttribute("knightStats", profileData);
        
        // The same integer version form that RequestKnightProfile sends as
        // compatibleProfileVersion.
        int profileVersionNum = PTVersionNumber.GetCurrentVersionNumber().ToInt();
        request.SetEventAttribute("knightProfileVersion", profileVersionNum);
        request.SetEventAttribute("knightLevel", knightLevel);
        request.SetEventAttribute("wargearScore", wargearScore);

        GSRequestTracker.Send<LogEventRequest, LogEventResponse>(request, EmptyResponseCallback);
    }

    private System.Action< KnightProfile > m_onProfileRecievedCallback;
    /// <summary>
    /// The stored callback is invoked directly on every reply path of OnKnightProfileReceived, so
    /// it must not be null; a second request before the first reply replaces it.
    /// </summary>
    public void RequestKnightProfile( string gameSparksPlayerId, System.Action< KnightProfile > onProfileRecievedCallback )
    {
        LogEventRequest request = new LogEventRequest();
        request.SetEventKey("RequestKnightProfile");
        request.SetEventAttribute("player", gameSparksPlayerId);

        // ask for version compatibility
        int profileVersionNum = PTVersionNumber.GetCurrentVersionNumber().ToInt();
        request.SetEventAttribute("compatibleProfileVersion", profileVersionNum);

        m_onProfileRecievedCallback = onProfileRecievedCallback;
        GSRequestTracker.Send<LogEventRequest, LogEventResponse>(request, OnKnightProfileReceived);
    }

    /// <summary>
    /// Any of three failures yields null: an error reply or missing script data, a state that does
    /// not decode, or missing knightStats.
    /// </summary>
    private void OnKnightProfileReceived(LogEventResponse response)
    {
        if (response.HasErrors == false && response.ScriptData != null)
        {
            string encodedState = response.ScriptData.GetString("knightState");
            KnightState ks = new KnightState();
            if (ks.DeserialiseFromBase64EncodedXML(encodedState) == false)
            {
                m_onProfileRecievedCallback(null); // fail
                return;
            }

            GSData knightStats = response.ScriptData.GetGSData("knightStats");
            if (knightStats == null)
            {
                m_onProfileRecievedCallback(null); // fail
                return;
            }

            KnightProfileStats kps = new KnightProfileStats();
            kps.Deserialise(knightStats);
            
            // The raw ScriptData is handed to KnightProfile alongside the decoded state and stats.
            KnightProfile kp = new KnightProfile( ks, kps, response.ScriptData );
            m_onProfileRecievedCallback(kp);
        }
        else
        {
            m_onProfileRecievedCallback(null); // fail
        }
    }

    /// <summary>
    /// friends must be non-null because it is enumerated; an empty list posts with no friend IDs.
    /// Nothing is sent while logged out.
    /// </summary>
    public void PostScore( int iScore, string strChallengeID, int level, List<BackEndFriend> friends, System.Action<string, string> onScorePostedCallback = null)
	{		
		if(m_isLoggedIn == true)
		{
            List<string> uids = new List<string>();
            List<string> displayedToFriends = new List<string>();

            // Builds two parallel lists, so index i of the IDs matches index i of the names this
            // player shows to that friend.
            foreach(BackEndFriend f in friends)
            {
                uids.Add( f.strUID );
                displayedToFriends.Add( f.GetOurNameDisplayedToThisFriend() );
            }

            LogEventRequest request = new LogEventRequest();
			request.SetEventKey("PostScoreWithFriendPush");
            request.SetEventAttribute("score", iScore );
			request.SetEventAttribute("challengeID", strChallengeID );
			request.SetEventAttribute("level", level);
			request.SetEventAttribute("avatar", 0);
			request.SetEventAttribute("gearRating", GameData.GetInstance().GetPlayerData().GetPlayerKnightGearScore() );
			request.SetEventAttribute("friends", uids);
			request.SetEventAttribute("nameToFriends", displayedToFriends);

            // Stored only when a request is sent; a periodic challenge score post overwrites the
            // same slot.
            m_onScorePostedCallback = onScorePostedCallback;
            GSRequestTracker.Send<LogEventRequest, LogEventResponse>(request, OnScorePosted);
        }
    }

    /// <summary>
    /// A ban flag short-circuits: the prevented callback gets the echoed score and neither
    /// overtaken-friend nor success callbacks run.
    /// </summary>
    private void OnScorePosted( LogEventResponse response )
    {
        if (response != null)
        {
            if (response.ScriptData != null && !response.HasErrors)
            {
                if (response.ScriptData.ContainsKey("userIsManuallyBanned"))
                {
                    // A key present without a bool value counts as banned, because the default is
                    // true.
                    bool userIsBanned = response.ScriptData.GetBoolean("userIsManuallyBanned").GetValueOrDefault(true);
                    if (userIsBanned)
                    {
                        int scorePosted = response.ScriptData.GetInt("score").GetValueOrDefault(0);
                        if (m_removePostScoreAttempt != null)
                        {
                            m_removePostScoreAttempt( scorePosted );
                        }
                        return;
                    }
                }
                
                // The callback runs once per non-empty overtaken friend name, each time with the
                // reply's challengeID; nothing is reported when challengeID is empty.
                if (response.ScriptData.ContainsKey("friendsOvertaken") == true)
                {
                    List<string> friendsOvertaken = response.ScriptData.GetStringList("friendsOvertaken");
                    foreach (string s in friendsOvertaken)
                    {
                        if (!string.IsNullOrEmpty(s))
                        {
                            string challengeId  = response.ScriptData.GetString("challengeID");
                            if (m_onScorePostedCallback != null && !string.IsNullOrEmpty(challengeId) )
                                m_onScorePostedCallback( s, challengeId );
                        }
                    }
                }

                // Success is reported only when the reply carries a score key.
                if (m_onPostScoreSuccess != null && response.ScriptData.ContainsKey("score") == true)
                {
                    int scorePosted = response.ScriptData.GetInt("score").GetValueOrDefault(0);
                    m_onPostScoreSuccess( scorePosted );
                }
            }
            else
            {
                // Only the exact error text "timeout" is reported; any other error is dropped.
                string strError = response.Errors.GetString("error");
                if (!string.IsNullOrEmpty( strError ))
                {
                    if (strError.Equals("timeout"))
                    {
                        if (null != m_onPostScoreTimedOut)
                            m_onPostScoreTimedOut( "Campaign" );
                    }
                }
            }
        }
    }

	/// <summary>
	/// While logged out nothing is sent and the callback is never called. The short code is lbID
	/// alone for an empty partition key, otherwise lbID.partitionName.partitionKey, e.g. "LB", "P",
	/// "K" give "LB.P.K".
	/// </summary>
	public void RequestLeaderboardData( string lbID, string partitionName, string partitionKey, int maxEntries = 9, LeaderboardView lbView = LeaderboardView.Default, System.Action< List<LeaderboardUser> > onLeaderboardDataRecieved = null )
	{
        if (m_isLoggedIn)
        {
            int displayedEntries = maxEntries;
		    
		    m_onLeaderboardDataCallback = onLeaderboardDataRecieved;

            string lbShortCode = "";

            if (string.IsNullOrEmpty(partitionKey ))
            {
                // campaign type
                lbShortCode = lbID;
            }
            else
            {
                lbShortCode = string.Format( "{0}.{1}.{2}", lbID, partitionName, partitionKey );
            }

            // Any view other than MyScore and Friends uses the plain top list.
            switch (lbView)
            {
                default:
                    {
                        LeaderboardDataRequest lbRequest = new LeaderboardDataRequest();
                        lbRequest.SetLeaderboardShortCode( lbShortCode );
                        lbRequest.SetIncludeLast( 1 );
                        lbRequest.SetEntryCount( displayedEntries );
                        GSRequestTracker.Send<LeaderboardDataRequest, LeaderboardDataResponse>( lbRequest, OnLBDataRecieved );
                    }
                    break;

                case LeaderboardView.MyScore:
                    {
				        AroundMeLeaderboardRequest aroundMeDataRequest = new AroundMeLeaderboardRequest();
                        aroundMeDataRequest.SetLeaderboardShortCode( lbShortCode );
                        aroundMeDataRequest.SetIncludeLast(1);
				        // Integer division halves the count, so the default 9 becomes 4.
				        aroundMeDataRequest.SetEntryCount( displayedEntries / 2 );
                        GSRequestTracker.Send<AroundMeLeaderboardRequest, AroundMeLeaderboardResponse>( aroundMeDataRequest, OnAroundMeLBDataRecieved );
                    }
                    break;

                case LeaderboardView.Friends:
                    {
                        // Friend IDs come from BackEnd's friend list at the time of the call.
                        List< BackEndFriend > friends = BackEnd.GetInstance().GetFriends().GetFriends();
                        List< string > friEndsStr = new System.Collections.Generic.List<string>();
                        foreach( BackEndFriend f in friends )
                        {
                            friEndsStr.Add( f.strUID );
                        }
            
				        LeaderboardDataRequest friendsDataRequest = new LeaderboardDataRequest();
                        friendsDataRequest.SetLeaderboardShortCode( lbShortCode );
                        friendsDataRequest.SetEntryCount( displayedEntries );
                        friendsDataRequest.SetFriendIds( friEndsStr );
                        friendsDataRequest.SetSocial( true );
                        // Extra JSON field added straight to the request payload, beside the SDK's
                        // typed setters.
                        friendsDataRequest.JSONData.Add("dontErrorOnNotSocial", true);
                        GSRequestTracker.Send< LeaderboardDataRequest, LeaderboardDataResponse >( friendsDataRequest, OnLBDataRecieved );		
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Registers the callback under the challenge ID and asks for rank, tier and participant count,
    /// optionally posting a score in the same event; sends nothing while logged out.
    /// </summary>
    public void RequestPeriodicChallengeRankAndTierAndParticipantCountAndOptionallyPostScore(string periodicChallengeID, 
                                                                                               int periodicChallengeIndex,
                                                                                               System.Action<int, int, int, int> onDataRecievedCallback, 
                                                                                               int optionalScore, 
                                                                                               List<BackEndFriend> friends, 
                                                                                               System.Action<string, string> onFriendsBeatenCallBack )
    {
        if (m_isLoggedIn )
        {
            // Created on first use; the reply handler looks the callback up in it.
            if (m_onPeriodicChallengeRankReceivedCallbackDict == null)
            {
                m_onPeriodicChallengeRankReceivedCallbackDict = new Dictionary<string, Action<int, int, int, int>>();
            }

            if (!m_onPeriodicChallengeRankReceivedCallbackDict.ContainsKey( periodicChallengeID ) )
            {
                // A later request for the same ID replaces the earlier callback instead of adding
                // a second one.
                m_onPeriodicChallengeRankReceivedCallbackDict.Add( periodicChallengeID, onDataRecievedCallback );
            }
            else
            {
                m_onPeriodicChallengeRankReceivedCallbackDict[ periodicChallengeID] = onDataRecievedCallback;
            }


            LogEventRequest request = new LogEventRequest();
            request.SetEventKey("GetPCRankAndTierAndParticipantCountAndOptionallyPostScore");
            request.SetEventAttribute("PeriodicChallengeID", periodicChallengeID);
            request.SetEventAttribute("PeriodicChallengeIndex", periodicChallengeIndex);

            // -1 means query only: no score, friend lists, level or gear rating are sent, friends
            // is not read, and m_onScorePostedCallback keeps its current value.
            if (optionalScore != -1)
            {
                request.SetEventAttribute("Score", optionalScore);

                List<string> uids = new List<string>();
                List<string> displayedToFriends = new List<string>();

                // Same parallel ID and name lists as PostScore, so friends must be non-null when a
                // score is posted.
                foreach( BackEndFriend f in friends )
                {
                    uids.Add( f.strUID );
                    displayedToFriends.Add( f.GetOurNameDisplayedToThisFriend() );
                }

                request.SetEventAttribute("friends", uids);
			    request.SetEventAttribute("nameToFriends", displayedToFriends);
                request.SetEventAttribute("level", GameData.GetInstance().GetPlayerData().GetCurrentLevel() );
                request.SetEventAttribute("gearRating", GameData.GetInstance().GetPlayerData().GetPlayerKnightGearScore() );


                m_onScorePostedCallback = onFriendsBeatenCallBack;
            }

            // The lambda forwards the reply unchanged to the public handler.
            GSRequestTracker.Send<LogEventRequest, LogEventResponse>(request, (LogEventResponse response) => {
            OnPeriodicChallengeRankAndTierAndParticipantCountReceived(response);
            });
        }
    }

    public void RequestAllAvailablePeriodicChallenges( System.Action< List<GSData> > onDataRecievedCallback )
    {
        // Replaced by each call; the handler invokes it without a null check, so it must not be
        // null.
        m_onAllAvailablePeriodicChallengesReceived = onDataRecievedCallback;

        LogEventRequest request = new LogEventRequest();
        request.SetEventKey("GetAllPeriodicChallenges");

        GSRequestTracker.Send<LogEventRequest, LogEventResponse>(request, OnGetAllPeriodicChallenges);
    }
    
    /// <summary>
    /// Calls the stored callback only when the reply is clean and has an AvailableChallenges list;
    /// any other reply leaves the caller without a call.
    /// </summary>
    private void OnGetAllPeriodicChallenges(LogEventResponse response)
    {
        if (response.ScriptData != null && !response.HasErrors)
        {
            if (response.ScriptData.ContainsKey( "AvailableChallenges" ) )
            {
                List<GSData> periodicChallengesFetched = response.ScriptData.GetGSDataList( "AvailableChallenges" );
                m_onAllAvailablePeriodicChallengesReceived( periodicChallengesFetched );
            }
        }
    }

    private object GSDataToObjectConverter( GameSparks.Core.GSData gsdata)
    {
        return gsdata;
    }

    public void SendPushRegistrationRequest()
    {
        // hasPushID starts false, so the cached device token is always read, and a registration is
        // sent only when that token is non-empty.
        string pushId = string.Empty;
        bool hasPushID = false;

        if (!hasPushID)
        {
            // receive cached device token (this may happen on second play session)
            string devToken = PTNotifications.GetInstance().GetCachedDeviceToken();
            hasPushID = !string.IsNullOrEmpty(devToken);
            if (hasPushID)
            {
                pushId = devToken;
            }
        }

        if (hasPushID)
        {
            PushRegistrationRequest request = new PushRegistrationRequest();
            request.SetPushId(pushId);

            GSRequestTracker.Send<PushRegistrationRequest, PushRegistrationResponse>(request, PushRegistCallback);
        }
    }
    
    private void PushRegistCallback(PushRegistrationResponse response)
    {
    }

    /// <summary>
    /// Turns each around-me entry into a LeaderboardUser; a missing numeric field keeps
    /// LeaderboardUser's own initial value, because each default is the field's current value.
    /// </summary>
    private void OnAroundMeLBDataRecieved(AroundMeLeaderboardResponse response)
    {
        List<LeaderboardUser> leaders = new List<LeaderboardUser>();

        if (response.Data != null && response.HasErrors == false)
        {
            foreach (var entry in response.Data)
            {
                LeaderboardUser lu = new LeaderboardUser();
                lu.strUID = entry.UserId;
                lu.strDisplayName = entry.UserName;
                lu.iRank = (int)entry.Rank.GetValueOrDefault(lu.iRank);

                lu.iScore = (int)entry.GetNumberValue("score").GetValueOrDefault(lu.iScore);
                lu.iLevel = (int)entry.GetNumberValue("level").GetValueOrDefault(lu.iLevel);
                lu.iGearRating = (int)entry.GetNumberValue("gearRating").GetValueOrDefault(lu.iGearRating);
                lu.iDefaultAvatar = (int)entry.GetNumberValue("avatar").GetValueOrDefault(lu.iDefaultAvatar);
                lu.texAvatar = null;// (texture)entry.Avatar; -- use friend's version
                // Matched against the account ID stored at sign-in; before that the placeholder ID
                // matches no entry.
                lu.bIsLocalPlayer = (lu.strUID == m_userID);

                // check is friend
                BackEndFriend beFriend = BackEnd.GetInstance().GetFriends().GetFriendByUserID(lu.strUID);
                // Friend data replaces the leaderboard name with the friend's social name and
                // fills the IDs and avatar that entries lack.
                if (beFriend != null)
                {
                    lu.strDisplayName = beFriend.GetSocialName();
                    lu.strFacebookID = beFriend.strFacebookID;
                    lu.strGameCenterID = beFriend.strGameCenterID;

                    // these aren't sent with leaderboard responses.
                    lu.texAvatar = beFriend.GetAvatar();
                    lu.iDefaultAvatar = beFriend.iDefaultAvatar;
                    // Keeps the higher of the server and friend values, e.g. server level 12 and
                    // friend level 15 give 15.
                    lu.iLevel = Mathf.Max(lu.iLevel, beFriend.iLevel);
                    lu.iGearRating = Mathf.Max(lu.iGearRating, beFriend.iGearRating);

                    lu.bIsFriend = true;
                }

                // Runs after the friend merge, so for the local player local level, gear score and
                // social name override whatever came before.
                if (lu.bIsLocalPlayer)
                {
                    // overwrite with local data. This hopefully shouldn't galitch due to server
                    // being either behind or in advance of the client.
                    lu.iLevel = GameData.GetInstance().GetPlayerData().GetCurrentLevel();
                    lu.iGearRating = GameData.GetInstance().GetPlayerData().GetPlayerKnightGearScore();

                    lu.strDisplayName = BackEnd.GetInstance().GetPlayerSocialName();
                }

                leaders.Add(lu);
            }
        }

        // Called with an empty list when the reply fails, so the caller sees an error only as an
        // empty list.
        if (m_onLeaderboardDataCallback != null)
        {
            m_onLeaderboardDataCallback(leaders);
        }
    }

    /// <summary>
    /// Same conversion as the around-me handler for the top and friends views; both report to the
    /// single m_onLeaderboardDataCallback.
    /// </summary>
    private void OnLBDataRecieved( LeaderboardDataResponse response )
    {
        List<LeaderboardUser> leaders = new List<LeaderboardUser>();

        if (response.Data != null && response.HasErrors == false)
        {
            foreach (var entry in response.Data)
            {
                LeaderboardUser lu = new LeaderboardUser();
                lu.strUID = entry.UserId;
                lu.strDisplayName = entry.UserName;
                lu.iRank = (int)entry.Rank.GetValueOrDefault( lu.iRank );

                lu.iScore = (int)entry.GetNumberValue("score").GetValueOrDefault( lu.iScore );
		        lu.iLevel = (int)entry.GetNumberValue("level").GetValueOrDefault( lu.iLevel );
                lu.iGearRating = (int)entry.GetNumberValue("gearRating").GetValueOrDefault( lu.iGearRating );
                lu.iDefaultAvatar = (int)entry.GetNumberValue("avatar").GetValueOrDefault( lu.iDefaultAvatar );
                lu.texAvatar = null;// (texture)entry.Avatar; -- use friend's version
                lu.bIsLocalPlayer = (lu.strUID == m_userID);

                // check is friend
                BackEndFriend beFriend = BackEnd.GetInstance().GetFriends().GetFriendByUserID(lu.strUID);
                if (beFriend != null)
                {
                    lu.strDisplayName = beFriend.GetSocialName();
                    lu.strFacebookID = beFriend.strFacebookID;
                    lu.strGameCenterID = beFriend.strGameCenterID;

                    // these aren't sent with leaderboard responses.
                    lu.texAvatar = beFriend.GetAvatar();
                    lu.iDefaultAvatar = beFriend.iDefaultAvatar;
                    lu.iLevel = Mathf.Max( lu.iLevel, beFriend.iLevel );
                    lu.iGearRating = Mathf.Max( lu.iGearRating, beFriend.iGearRating);

                    lu.bIsFriend = true;
				}

				if (lu.bIsLocalPlayer)
				{
					// overwrite with local data. This hopefully shouldn't galitch due to server
					// being either behind or in advance of the client.
					lu.strDisplayName = BackEnd.GetInstance().GetPlayerSocialName();
					lu.iLevel = GameData.GetInstance().GetPlayerData().GetCurrentLevel();
					lu.iGearRating = GameData.GetInstance().GetPlayerData().GetPlayerKnightGearScore();
				}
				
				leaders.Add( lu );
            }
        }

        if (m_onLeaderboardDataCallback != null)
        {
            m_onLeaderboardDataCallback(leaders);
        }
    }
    
    /// <summary>
    /// Rank defaults to -1, while score, tier and participant count default to 0 when absent.
    /// </summary>
    public void OnPeriodicChallengeRankAndTierAndParticipantCountReceived(LogEventResponse response)
    {
        if (response.ScriptData != null && (response.HasErrors == false) )
        {
            string periodicChallengeID = response.ScriptData.GetString("PeriodicChallengeID");
            int score = response.ScriptData.GetInt("score").GetValueOrDefault(0);
            int rank = response.ScriptData.GetInt("Rank").GetValueOrDefault(-1);
            int tier = response.ScriptData.GetInt("Tier").GetValueOrDefault(0);
            int participantCount = response.ScriptData.GetInt("ParticipantCount").GetValueOrDefault(0);

            // The callback is chosen by the ID echoed in the reply, so overlapping requests for
            // different challenges each reach their own callback.
            if (m_onPeriodicChallengeRankReceivedCallbackDict.ContainsKey( periodicChallengeID) )
            {
                m_onPeriodicChallengeRankReceivedCallbackDict[ periodicChallengeID] (score, rank, tier, participantCount);
            }

            if (response.ScriptData.ContainsKey("friendsOvertaken"))
            {
                List<string> friendsOvertaken = response.ScriptData.GetStringList("friendsOvertaken");
                foreach (var item in friendsOvertaken)
                {
                    if (!String.IsNullOrEmpty(item))
                    {
                        // Uses notificationPCID, not PeriodicChallengeID, as the second argument
                        // to the overtaken-friend callback.
                        string periodictype = response.ScriptData.GetString("notificationPCID");
                        if (m_onScorePostedCallback != null)
                        {
                            m_onScorePostedCallback.Invoke(item, periodictype);
                        }
                    }
                }
            }
        }
        else
        {
            if (response.Errors.ContainsKey("error"))
            {
                // error has occurred
                string error = response.Errors.GetString("error");

                // Only the exact text "timeout" reaches the timed-out callback; other errors in
                // this key are dropped.
                if(error.Equals("timeout"))
                {
                    if (null != m_onPostScoreTimedOut)
                        m_onPostScoreTimedOut( "PeriodicChallenge" );
                }
            }
            // Every PCActionFailed code reaches m_removePostScoreAttempt; User_Banned also flags
            // the player as banned in BackEnd.
            if(response.Errors.ContainsKey("PCActionFailed") )
            {
                string error = response.Errors.GetString("PCActionFailed");

                // Stays -1 when script data or its score field is missing.
                int scorePosted = -1;
                if (response.ScriptData != null)
                {
                    scorePosted = response.ScriptData.GetInt("score").GetValueOrDefault(-1);
                }

                switch (error)
                {
                    case "User_Banned":
                        m_removePostScoreAttempt( scorePosted );
                        BackEnd.GetInstance().FlagAsBanned();
                        break;

                    case "Wrong_Challenge_Index":
                    case "Player_Not_In_Leaderboard":
                    case "Leaderboard_Empty":
                    case "Leaderboard_Not_Found":
                    case "No_Periodic_Challenge_With_Given_ID":
                        m_removePostScoreAttempt( scorePosted );
                        break;

                    default:
                        m_removePostScoreAttempt( scorePosted );
                        break;
                }
            }
        }
    }

    public void MarkTestEventCompleted()
    {
        LogEventRequest request = new LogEventRequest();
        request.SetEventKey("TestEventCompleted");
        // Fire-and-forget apart from the reply handler, which only reads an Info string.
        GSRequestTracker.Send<LogEventRequest, LogEventResponse>(request, OnTestEventCompleted);
    }

    private void OnTestEventCompleted(LogEventResponse response)
    {
        if (response.ScriptData != null && (response.HasErrors == false) )
        {
            if (response.ScriptData.ContainsKey("Info"))
            {
                string s = response.ScriptData.GetString("Info");
            }
        }
    }

    public void RequestPendingRewards(Action<List<GSRewardsData>> onGSRewardsPendingAvailable)
    {
        LogEventRequest request = new LogEventRequest();
        request.SetEventKey("RequestPendingRewards");

        // The handler reads the callback field when the reply is handled, so it sees this callback
        // only if the reply is processed after the assignment below.
        GSRequestTracker.Send<LogEventRequest, LogEventResponse>(request, OnRewardAvailable);

        m_onGSRewardsPendingAvailable = onGSRewardsPendingAvailable;
    }

    private void OnRewardAvailable(LogEventResponse response)
    {
        List<GSRewardsData> rewardsList = new List<GSRewardsData>();

        if (response.ScriptData != null && (response.HasErrors == false))
        {
            if (response.ScriptData.ContainsKey("RewardDataList"))
            {
                List<GSData> rewardsListFromScript = response.ScriptData.GetGSDataList("RewardDataList");

                // An empty or missing list clears the callback and returns without calling it, so
                // the caller hears nothing; any other reply, even an error, calls it with the
                // collected list, which may be empty.
                if (rewardsListFromScript == null || rewardsListFromScript.Count == 0)
                {
                    m_onGSRewardsPendingAvailable = null;
                    return;
                }

                foreach (GSData data in rewardsListFromScript)
                {
                    // _id is read as a nested object whose $oid string becomes the reward's server
                    // UID, later sent by TryRemovingPendingRewards.
                    GSData uid = data.GetGSData("_id");
                    GSRewardsData gsRewardsData = new GSRewardsData
                    {
                        ServerRewardUID = uid.GetString("$oid"),
                        RewardSource = data.GetString("RewardSource"),
                        MessageString = data.GetString("MessageString"),
                        PlayerID = data.GetString("PlayerID"),
                        ChallengeName = data.GetString("ChallengeName"),
                        RewardTimeStampRef = data.GetString("RewardTimeStampRef"),
                        PlayerRankTierAchieved = data.GetInt("PlayerRankTier").GetValueOrDefault(-1),
                        PlayerLBRank = data.GetInt("PlayerLBPos").GetValueOrDefault(0),
                        NumParticipants = data.GetInt("NumParticipants").GetValueOrDefault(0),
                        PlayerScore = data.GetInt("PlayerScore").GetValueOrDefault(0),
                        BestPlayerName = data.GetString("BestPlayerName"),
                        BestPlayerScore = data.GetInt("BestPlayerScore").GetValueOrDefault(0),
                        isFromPeriodicChallenge = data.GetBoolean("IsFromPeriodicChallenge").GetValueOrDefault(true),
                        RewardIDs = data.GetStringList("RewardIDs")
                    };

                    rewardsList.Add(gsRewardsData);
                }
            }
        }

        if (m_onGSRewardsPendingAvailable != null)
        {
            m_onGSRewardsPendingAvailable(rewardsList);
        }
    }

    public void TryRemovingPendingRewards(GSRewardsData m_rewardsDataToRemove, Action<string> onRemovePendingRewardsSuccess, Action<string> onRemovePendingRewardsFail)
    {
        // Both slots are replaced per call; only the latest removal's callbacks receive replies.
        m_onRemovePendingRewardsSuccess = onRemovePendingRewardsSuccess;
        m_onRemovePendingRewardsFail = onRemovePendingRewardsFail;

        LogEventRequest request = new LogEventRequest();
        request.SetEventKey("RequestRemovePendingRewards");
        request.SetEventAttribute("PendingRewardToRemoveServerUID", m_rewardsDataToRemove.ServerRewardUID);

        GSRequestTracker.Send<LogEventRequest, LogEventResponse>(request, OnTriedRemovingPendingRewards);
    }

    public void OnTriedRemovingPendingRewards(LogEventResponse response)
    {
        if (response.HasErrors || response.ScriptData == null)
        {
            if (m_onRemovePendingRewardsFail != null)
            {
                // A failed or empty reply reports the raw text key, not localised text.
                string stringResponse = "STR_SERVER_NOT_AVAILABLE_UNKN";
                m_onRemovePendingRewardsFail(stringResponse);
            }
        }
        else if (response.ScriptData.ContainsKey("custom_errors"))
        {
            if (m_onRemovePendingRewardsFail != null)
            {
                List<string> errorString = response.ScriptData.GetStringList("custom_errors");

                string stringResponse = "STR_SERVER_NOT_AVAILABLE_UNKN";
                // Only the first custom error is examined; known codes become localised text
                // through GameText, while unknown ones keep the raw key.
                switch (errorString[0])
                {
                    case "PendingReward_UID_Not_Found":
                        stringResponse = GameText.Get("STR_SERVER_NOT_AVAILABLE_2", false);
                        break;
                    case "Incorrect_UserID":
                        stringResponse = GameText.Get("STR_SERVER_NOT_AVAILABLE_3", false);
                        break;
                    case "Unexpected_Not_Able_To_Delete_Record":
                        stringResponse = GameText.Get("STR_SERVER_NOT_AVAILABLE_4", false);
                        break;
                    default:
                        break;
                }

                m_onRemovePendingRewardsFail(stringResponse);
            }
        }
        else if (response.ScriptData.ContainsKey("result"))
        {
            // Any result other than "success" produces no callback.
            string resultString = response.ScriptData.GetString("result");
            if (resultString == "success" && m_onRemovePendingRewardsSuccess != null)
            {
                m_onRemovePendingRewardsSuccess("success");
            }
        }
    }

    public void GetPCStateForSpecificDate(string periodicChallengeID, int date, Action<GSData> onReceivedPeriodicChallengeStateForSpecificDate)
    {
        LogEventRequest request = new LogEventRequest();
        request.SetEventKey("GetPCStateSpecificDate");

        request.SetEventAttribute("PeriodicChallengeType", periodicChallengeID);
        request.SetEventAttribute("date", date);

        // Replaced by each call; the handler invokes it without a null check.
        m_onSpecificPCRefreshStateReceived = onReceivedPeriodicChallengeStateForSpecificDate;
        GSRequestTracker.Send<LogEventRequest, LogEventResponse>(request, OnGetSpecificPeriodicChallengeState);
    }

    private void OnGetSpecificPeriodicChallengeState(LogEventResponse response)
    {
        if (response != null && (response.HasErrors == false) )
        {
            if (response.ScriptData != null && response.ScriptData.ContainsKey("RequestedPeriodicChallenge"))
            {
                List<GSData> PeriodicChallengeFetched = response.ScriptData.GetGSDataList("RequestedPeriodicChallenge");
                // Only the first element of the returned list is passed on, so the list must hold
                // at least one entry.
                m_onSpecificPCRefreshStateReceived(PeriodicChallengeFetched[0]);
            }
        }
    }

    public void SetVIPLevel(int vipLevel)
    {
        // Sent regardless of login state; the reply handler does nothing.
        LogEventRequest request = new LogEventRequest();
        request.SetEventKey("SetVIPLevel");
        request.SetEventAttribute("VIPLevel", vipLevel);
        GSRequestTracker.Send<LogEventRequest, LogEventResponse>(request, OnVIPLevelSet);
    }
    
    private void OnVIPLevelSet(LogEventResponse response)
    {
    }

    private Action<DailyRewardResponse> m_dailyRewardsCheck_Handler;
    public void CheckDailyRewards(Action<DailyRewardResponse> responseHandler, int rewardIndexRequested, float hoursToAddOntoServerTime)
    {
        // One pending handler; a second check before the reply replaces the first receiver.
        m_dailyRewardsCheck_Handler = responseHandler;

        LogEventRequest request = new LogEventRequest();
        request.SetEventKey("CheckDailyReward");
        request.SetEventAttribute("RequestedDailyReturnIndex", rewardIndexRequested);
        GSRequestTracker.Send<LogEventRequest, LogEventResponse>(request, OnCheckDailyRewardsResponse);
    }

    private void OnCheckDailyRewardsResponse(LogEventResponse response)
    {
        DailyRewardResponse returnCheckResponse = null;

        if (response.ScriptData != null && !response.HasErrors)
        {
            // Missing values get defaults: both availability flags become false, and the index and
            // countdown become -1.
            bool regRewardAvailable = response.ScriptData.GetBoolean("RewardAvailable_reg") ?? false;
            bool vipRewardAvailable = response.ScriptData.GetBoolean("RewardAvailable_vip") ?? false;
            int indexOfCurrentReward = response.ScriptData.GetInt("CurrentIndex") ?? -1;
            int secondsUntilNextDay = response.ScriptData.GetInt("SecondsUntilNextDay") ?? -1;
            List<GSData> rewardsList = response.ScriptData.GetGSDataList("FullRewardsList");

            // A response object is built only when the full rewards list is non-empty; otherwise
            // the handler receives null even for a clean reply.
            if (rewardsList != null && rewardsList.Count > 0)
            {
                List<PTDailyRewardsList.DailyRewardInfo> daily_rewards = new List<PTDailyRewardsList.DailyRewardInfo>();
                foreach (GSData item in rewardsList)
                {
                    daily_rewards.Add(new PTDailyRewardsList.DailyRewardInfo()
                    {
                        RewardID = item.GetString("RewardID"),
                        VIPRewardID = item.GetString("VIPRewardID"),
                        IsSpecial = item.GetBoolean("Special") ?? false,
                    });
                }

                returnCheckResponse = new DailyRewardResponse()
                {
                    RegRewardIsAvailable = regRewardAvailable,
                    VIPRewardIsAvailable = vipRewardAvailable,
                    IndexOfCurrentReward = indexOfCurrentReward,
                    SecondsUntilNextDay = secondsUntilNextDay,
                    RewardsList = new PTDailyRewardsList(daily_rewards)
                };
            }
        }

        if (m_dailyRewardsCheck_Handler != null)
        {
            m_dailyRewardsCheck_Handler(returnCheckResponse);
            // Cleared after one call, so a late duplicate reply finds no handler.
            m_dailyRewardsCheck_Handler = null; // clear to preserve memory
        }
    }

    private Action<bool> m_dailyRewardsClaim_Handler;
    public void ClaimDailyRewardFromServer(Action<bool> responseHandler, bool claimingRegular, bool claimingVIP)
    {
        m_dailyRewardsClaim_Handler = responseHandler; // store for use later

        LogEventRequest request = new LogEventRequest();
        request.SetEventKey("ClaimDailyReturnReward");
        // The booleans go out as 1 or 0.
        request.SetEventAttribute("RequestClaimRegular", claimingRegular ? 1 : 0);
        request.SetEventAttribute("RequestClaimVIP", claimingVIP ? 1 : 0);
        GSRequestTracker.Send<LogEventRequest, LogEventResponse>(request, OnDailyRewardClaimResponse);
    }

    private void OnDailyRewardClaimResponse(LogEventResponse response)
    {
        bool successfullyClaimed = false;

        if (!response.HasErrors && response.ScriptData != null)
        {
            // A missing or non-bool ClaimedSuccessfully value counts as not claimed.
            successfullyClaimed = response.ScriptData.GetBoolean("ClaimedSuccessfully") ?? false;
        }

        if (m_dailyRewardsClaim_Handler != null)
        {
            m_dailyRewardsClaim_Handler(successfullyClaimed);
            // Cleared after one call, as in the daily reward check.
            m_dailyRewardsClaim_Handler = null; // clear to preserve memory
        }
    }

    public void ResetDailyRewardValuesOnServer()
    {
        LogEventRequest request = new LogEventRequest();
        // Reply ignored; this only triggers the server event under this key.
        request.SetEventKey("z_DebugClearDailyRewards");
        GSRequestTracker.Send<LogEventRequest, LogEventResponse>(request, EmptyResponseCallback);
    }

    private System.Action<List<MultiplayerOpponentData>> m_onMultiplayerOpponentListReceived;
    public void RequestMultiplayerOpponentList(System.Action<List<MultiplayerOpponentData>> onOpponentListReceived,
                                               List<string> specificOpponentIDs,
                                               List<string> difficultyList,
                                               int playerLevel,
                                               int playerWargearScore,
                                               int compatibleProfileVersion,
                                               List<string> playerIdNotInList)
    {
        // Replaced per call; every reply path invokes it directly, so it must not be null.
        m_onMultiplayerOpponentListReceived = onOpponentListReceived;

        LogEventRequest request = new LogEventRequest();
        request.SetEventKey("GetMultiplayerOpponentList");
        request.SetEventAttribute("SpecificOpponentIDs", specificOpponentIDs);
        request.SetEventAttribute("DifficultyList", difficultyList);
        request.SetEventAttribute("Level", playerLevel);
        request.SetEventAttribute("WargearScore", playerWargearScore);
        request.SetEventAttribute("CompatibleProfileVersion", compatibleProfileVersion);
        request.SetEventAttribute("PlayerIDNotInList", playerIdNotInList);

        GSRequestTracker.Send<LogEventRequest, LogEventResponse>(request, OnMultiplayerOppenentListReceived);
    }

    /// <summary>
    /// All or nothing: an error reply, a missing OpponentList, an entry lacking any of six required
    /// keys, or a knightState of "invalid" makes the callback receive null instead of a partial
    /// list. Null entries are skipped.
    /// </summary>
    private void OnMultiplayerOppenentListReceived(LogEventResponse response)
    {
        if (response.ScriptData != null && (response.HasErrors == false))
        {
            if (response.ScriptData.ContainsKey("OpponentList") == true)
            {
                List<MultiplayerOpponentData> opponentData = new List<MultiplayerOpponentData>();
                List<GSData> opponentDataListFromScript = response.ScriptData.GetGSDataList("OpponentList");
                foreach (GSData data in opponentDataListFromScript)
                {
                    if (data != null)
                    {
                        bool hasPlayerID = false;
                        hasPlayerID = data.ContainsKey("playerID") && data.ContainsKey("rankPoints") && data.ContainsKey("rank") && data.ContainsKey("rankpointWin") && data.ContainsKey("rankpointLoss") && data.ContainsKey("knightState");
                        if (hasPlayerID)
                        {
                            string playerID = data.GetString("playerID");
                            int rankPoints = data.GetInt("rankPoints").GetValueOrDefault(0);
                            // These defaults apply only to a key present without an int value,
                            // since every one of these keys was required above.
                            int rank = data.GetInt("rank").GetValueOrDefault(1);
                            int rankpointWin = data.GetInt("rankpointWin").GetValueOrDefault(1);
                            int rankpointLoss = data.GetInt("rankpointLoss").GetValueOrDefault(-1);
                            MultiplayerOpponentData.EDifficulty difficulty = MultiplayerOpponentData.EDifficulty.Unknown;
                            // Without a difficulty key, or with an unrecognised value, the
                            // opponent stays Unknown.
                            if (data.ContainsKey("difficulty"))
                            {
                                switch (data.GetString("difficulty"))
                                {
                                    case "easy":
                                        difficulty = MultiplayerOpponentData.EDifficulty.Easy;
                                        break;
                                    case "medium":
                                        difficulty = MultiplayerOpponentData.EDifficulty.Medium;
                                        break;
                                    case "hard":
                                        difficulty = MultiplayerOpponentData.EDifficulty.Hard;
                                        break;
                                    default:
                                        difficulty = MultiplayerOpponentData.EDifficulty.Unknown;
                                        break;
                                }
                            }

                            MultiplayerOpponentData newOpponentData = new MultiplayerOpponentData(playerID, rankPoints, rank, rankpointWin, rankpointLoss, difficulty);

                            string base64State = data.GetString("knightState");
                            if (!base64State.Equals("invalid"))
                            {
                                KnightState ks = new KnightState();

                                // An undecodable state keeps the opponent in the list with a null
                                // state.
                                if (ks.DeserialiseFromBase64EncodedXML(base64State))
                                {
                                    newOpponentData.UpdateKnightState(ks);

                                    // test level
                                    int opponentLevel = data.GetInt("KnightLevel").GetValueOrDefault(-1);
                                    // True when the decoded knight's level equals KnightLevel; a
                                    // missing KnightLevel gives -1 and so false unless the decoded
                                    // level is also -1.
                                    newOpponentData.LevelMatchedWithMatchmaking = ks.Level == opponentLevel;
                                }
                                else
                                {
                                    newOpponentData.UpdateKnightState(null);
                                }
                            }
                            else
                            {
                                m_onMultiplayerOpponentListReceived(null);
                                return;
                            }

                            opponentData.Add(newOpponentData);
                        }
                        else
                        {
                            m_onMultiplayerOpponentListReceived(null);
                            return;
                        }
                    }
                }
                m_onMultiplayerOpponentListReceived(opponentData);
            }
            else
            {
                m_onMultiplayerOpponentListReceived(null);
            }
        }
        else
        {
            m_onMultiplayerOpponentListReceived(null);
        }
    }

    /// <summary>
    /// Set by StopMultiplayerMatch and read when its reply arrives.
    /// </summary>
    private System.Action<MultiplayerRankPointsChangeData, string> m_onMultiplayerRankPointsChangesReceived;
    public void OnMultiplayerRankPointsChangesReceived(LogEventResponse response)
    {
        if (response.ScriptData == null || response.HasErrors)
        {
            string error = null;
            // custom_error takes priority over error; with no script data and no errors the
            // callback gets null data and a null error.
            if (response.HasErrors && response.Errors != null)
            {
                if (response.Errors.ContainsKey("custom_error"))
                {
                    error = response.Errors.GetString("custom_error");
                }
                else if (response.Errors.ContainsKey("error"))
                {
                    error = response.Errors.GetString("error");
                }
            }

            if (m_onMultiplayerRankPointsChangesReceived != null)
            {
                m_onMultiplayerRankPointsChangesReceived(null, error);
            }
        }
        else
        {
            MultiplayerRankPointsChangeData rankPointsChangeData = new MultiplayerRankPointsChangeData();
            rankPointsChangeData.NewRankPoints = response.ScriptData.GetInt("newRankPointTotal").GetValueOrDefault(0);
            rankPointsChangeData.RankPointDifferenceFromOld = response.ScriptData.GetInt("differenceFromOldRankPoints").GetValueOrDefault(0);
            // Rank falls back to 5 when absent, while the point and medal fields fall back to 0.
            rankPointsChangeData.Rank = response.ScriptData.GetInt("rank").GetValueOrDefault(5);
            rankPointsChangeData.ValourMedalsEarnedForMatch = response.ScriptData.GetInt("valourMedalsEarned").GetValueOrDefault(0);

            if (m_onMultiplayerRankPointsChangesReceived != null)
            {
                m_onMultiplayerRankPointsChangesReceived(rankPointsChangeData, null);
            }
        }
    }

    private System.Action<ValourCrateData> m_onReceivedValourCrateData;
    public void RequestValourCrateData(System.Action<ValourCrateData> onReceivedValourCrateData)
    {
        m_onReceivedValourCrateData = onReceivedValourCrateData;

        LogEventRequest request = new LogEventRequest();
        request.SetEventKey("GetValourCrateData");
        GSRequestTracker.Send<LogEventRequest, LogEventResponse>(request, OnValourCrateDataReceived);
    }

    public void OnValourCrateDataReceived(LogEventResponse response)
    {
        if (response.ScriptData != null && (response.HasErrors == false))
        {
            // Both rewardSetID and purchaseCosts must be present; otherwise the callback gets
            // null.
            if (response.ScriptData.ContainsKey("rewardSetID") == true && response.ScriptData.ContainsKey("purchaseCosts") == true)
            {
                string valourRewardSetID = response.ScriptData.GetString("rewardSetID");
                List<int> purchaseCosts = response.ScriptData.GetIntList("purchaseCosts");

                ValourCrateData valourCrateData = new ValourCrateData(valourRewardSetID, purchaseCosts);

                if (m_onReceivedValourCrateData != null)
                {
                    m_onReceivedValourCrateData(valourCrateData);
                }
            }
            else
            {
                if (m_onReceivedValourCrateData != null)
                {
                    m_onReceivedValourCrateData(null);
                }
            }            
        }
        else
        {
            if (m_onReceivedValourCrateData != null)
            {
                m_onReceivedValourCrateData(null);
            }
        }
    }

    private System.Action<List<MultiplayerMatchLog>> m_onMatchHistoryReceived;
    public void RequestMultiplayerMatchHistory(System.Action<List<MultiplayerMatchLog>> onMatchHistoryReceived)
    {
        // Replaced per call; the success and empty-list paths invoke it directly, so it must not
        // be null.
        m_onMatchHistoryReceived = onMatchHistoryReceived;

        LogEventRequest request = new LogEventRequest();
        request.SetEventKey("GetMultiplayerMatchHistory");

        GSRequestTracker.Send<LogEventRequest, LogEventResponse>(request, OnMultiplayerMatchHistoryReceived);
    }

    public void OnMultiplayerMatchHistoryReceived(LogEventResponse response)
    {
        if (response.ScriptData != null && (response.HasErrors == false))
        {
            if (response.ScriptData.ContainsKey("multiplayerMatchHistory") == true)
            {
                List<MultiplayerMatchLog> matchLogList = new List<MultiplayerMatchLog>();
                // Read as IList so each item can be tested with as; items that are not GSData are
                // skipped.
                IList matchHistoryListFromScript = response.ScriptData.GetGSDataList("multiplayerMatchHistory");
                // A null or empty history gives null rather than an empty list.
                if (matchHistoryListFromScript == null || matchHistoryListFromScript.Count == 0)
                {
                    m_onMatchHistoryReceived(null);
                    return;
                }

                foreach (var item in matchHistoryListFromScript)
                {
                    IDictionary<string, object> historyItemData = (item as GSData) != null ? ((GSData)item).BaseData : null;
                    if (historyItemData != null)
                    {
                        // Entries missing any of the seven keys are skipped, unlike the opponent
                        // list, which fails as a whole.
                        if (historyItemData.ContainsKey("MatchVictory") && historyItemData.ContainsKey("RankPointsChange") && historyItemData.ContainsKey("OpponentID") && historyItemData.ContainsKey("OpponentName") && historyItemData.ContainsKey("OpponentLevel") && historyItemData.ContainsKey("OpponentMPRankPoints") && historyItemData.ContainsKey("OpponentGearscore") )
                        {
                            MultiplayerMatchLog matchLogData = new MultiplayerMatchLog();
                            // The bool and string casts throw if the stored value has another
                            // type, while numbers go through Convert.ToInt32 so any numeric type
                            // from the JSON parser is accepted, e.g. a double 12.0 becomes 12.
                            matchLogData.MatchVictory = (bool)historyItemData["MatchVictory"];
                            matchLogData.RankPointsChange = System.Convert.ToInt32(historyItemData["RankPointsChange"]);
                            matchLogData.OpponentID = (string)historyItemData["OpponentID"];
                            matchLogData.OpponentName = (string)historyItemData["OpponentName"];
                            matchLogData.OpponentLevel = System.Convert.ToInt32(historyItemData["OpponentLevel"]);
                            matchLogData.OpponentMPRankPoints = System.Convert.ToInt32(historyItemData["OpponentMPRankPoints"]);
                            matchLogData.opponentGearScore = System.Convert.ToInt32(historyItemData["OpponentGearscore"]);

                            matchLogList.Add(matchLogData);
                        }
                    }
                }

                m_onMatchHistoryReceived(matchLogList);
            }
            else
            {
                m_onMatchHistoryReceived(null);
            }
        }
        else
        {
            if (m_onMatchHistoryReceived != null)
            {
                m_onMatchHistoryReceived(null);
            }
        }
    }

    public void StartMultiplayerMatch(string opponentPlayerID,
                                      int opponentKnightLevel,
                                      int opponentWargearScore,
                                      int opponentRankpoints,
                                      int playerKnightLevel,
                                      int playerWargearScore,
                                      int playerProfileVersion,
                                      string playerKnightName,
                                      string opponentKnightName,
                                      int seasonIndex,
                                      string LeaderboardPartitionID)
    {
        // Fire-and-forget: the reply is ignored, and a later StopMultiplayerMatch sends the same
        // OpponentID.
        LogEventRequest request = new LogEventRequest();
        request.SetEventKey("StartMultiplayerMatch");
        request.SetEventAttribute("OpponentID", opponentPlayerID);
        request.SetEventAttribute("OpponentKnightLevel", opponentKnightLevel);
        request.SetEventAttribute("OpponentWargearScore", opponentWargearScore);
        request.SetEventAttribute("OpponentRankpoints", opponentRankpoints);

        request.SetEventAttribute("PlayerKnightLevel", playerKnightLevel);
        request.SetEventAttribute("PlayerWargearScore", playerWargearScore);
        request.SetEventAttribute("PlayerProfileVersion", playerProfileVersion);
        request.SetEventAttribute("PlayerKnightName", playerKnightName);
        request.SetEventAttribute("OpponentKnightName", opponentKnightName);
        request.SetEventAttribute("SeasonIndex", seasonIndex);
        request.SetEventAttribute("LeaderboardPartitionID", LeaderboardPartitionID);
        GSRequestTracker.Send<LogEventRequest, LogEventResponse>(request, EmptyResponseCallback);
    }

    public void StopMultiplayerMatch(string opponentPlayerID, bool playerWonMatch, System.Action<MultiplayerRankPointsChangeData, string> onReceivedRankPointsChanges)
    {
        // Stored before sending so OnMultiplayerRankPointsChangesReceived can deliver the rank
        // point changes.
        m_onMultiplayerRankPointsChangesReceived = onReceivedRankPointsChanges;

        LogEventRequest request = new LogEventRequest();
        request.SetEventKey("StopMultiplayerMatch");
        request.SetEventAttribute("OpponentID", opponentPlayerID);
        // The win flag goes out as 1 or 0.
        request.SetEventAttribute("PlayerWonMatch", playerWonMatch ? 1 : 0);
        GSRequestTracker.Send<LogEventRequest, LogEventResponse>(request, OnMultiplayerRankPointsChangesReceived);
    }

    public void ReportInvalidOpponents(List<string> invalidOpponents)
    {
        // Reply ignored; the list is sent as given.
        LogEventRequest request = new LogEventRequest();
        request.SetEventKey("ReportInvalidOpponents");
        request.SetEventAttribute("InvalidOpponentIDList", invalidOpponents);
        GSRequestTracker.Send<LogEventRequest, LogEventResponse>( request, EmptyResponseCallback );
    }
}
