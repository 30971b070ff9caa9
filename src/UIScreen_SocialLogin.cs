/*
 * Shows login panels for Facebook, GC and GPGS, polls their states every frame, and moves on to a
 * static destination screen once the back end reports a login. Refresh compares the polled states
 * with cached flags and rebuilds the panels and the Continue button only when something changed or
 * when Enter forces it. Update continues automatically when a connect button was pressed during
 * this visit and that service now reports a login. It also queues a failure dialog once if a
 * connection is up but the back-end login has not arrived within the timeout. The destination for
 * "EventDetails" also requires periodic challenge data and sets the active challenge before
 * leaving.
 */
using UnityEngine;

public class UIScreen_SocialLogin : UIFrontEndScreen
{  
    public GameObject m_FBRoot;
    public GameObject m_FBConnectRoot;
    public GameObject m_FBConnectedRoot;
    public DrateLinMeshPro m_FBMessage;
    public GameObject m_GCConnectRoot;
    public GameObject m_GCConnectedRoot;
    public DrateLinMeshPro m_GCMessage;
    public GameObject m_GPGSConnectRoot;
    public GameObject m_GPGSConnectedRoot;
    public DrateLinMeshPro m_GPGSMessage;
    public GameObject m_ContinueButton;

    public PTUIDialogDefinition m_goToGCDialogDef;
    public PTUIDialogDefinition m_failedToConnectDialogDef;

    /// <summary>
    /// Static, so a destination set through SetDestinationScreen before the screen opens is kept
    /// across visits; it stays empty until set.
    /// </summary>
    private static string s_destinationScreen = string.Empty;

    private bool m_FBConnected;
    private bool m_FBConnecting;
    private bool m_GCConnected;
    private bool m_GSConnected;
    private bool m_GPGSConnected;

    /// <summary>
    /// Enter clears these flags, so an existing login only triggers the automatic continue after
    /// the player presses a connect button during this visit.
    /// </summary>
    private bool m_FBLoginAttempted = false;
    private bool m_GCLoginAttempted = false;
    private bool m_GPGSLoginAttempted = false;

    /// <summary>
    /// Seconds spent waiting for the back-end login while some connection is active; only Enter
    /// resets it, so the failure dialog can fire at most once per visit.
    /// </summary>
    private float m_connectionTimeout = 0.0f;
    private const float k_fTimeoutDuration = 5.0f;
    
    public override void Enter()
    {
        base.Enter();
        // Forcing the refresh builds the panels and the button state even when the polled states
        // match the cached flags from a previous visit.
        Refresh(true);

        // Currency bar buttons stay disabled while this screen is shown; Exit turns them back on.
        UICurrencyBar.GetInstance().SetButtonsEnabled(false);

        m_FBLoginAttempted = false;
        m_GCLoginAttempted = false;
        m_GPGSLoginAttempted = false;

        m_connectionTimeout = 0.0f;

        m_FBRoot.SetActive(true);
    }

    public override void Exit()
    {
        base.Exit();

        UICurrencyBar.GetInstance().SetButtonsEnabled(true);
    }

    public void Update()
    {
        Refresh();

        // Check to see if we logged in successfully. It turns out we were logged in to ofb
        // even before we pressed the button so we need to attempt login then wait a little to
        // see if GS kicks us out.
        if (m_GSConnected && IsAllowedToContinueToDestinationScreen())
        {
            // Runs every frame while continuing is allowed, so an "EventDetails" destination has
            // its active challenge set before either automatic continue below.
            SetMultiplayerPeriodicChallengeBeforeEnteringMultiplayerIfApplicable();

            if (m_FBLoginAttempted
                && PTFacebook.IsLoggedIn())
            {
                ContinueButtonPressed();
            }
            
            if(m_GPGSLoginAttempted
                && PTGPGServicesManager.GetInstance().IsAuthenticated())
            {
                ContinueButtonPressed();
            }
        }

        if (!m_GSConnected)
        {
            if (m_FBConnecting ||
                m_FBConnected ||
                m_GCConnected ||
                m_GPGSConnected)
            {
                // The value before the tick is compared so the dialog is queued only on the frame
                // that crosses the limit. For example, 4.98 plus 0.03 gives 5.01 and queues it; on
                // the next frame 5.01 is no longer below 5, so it is not queued again.
                float fTimeBeforeTick = m_connectionTimeout;
                m_connectionTimeout += Time.deltaTime;
                if (fTimeBeforeTick < k_fTimeoutDuration && m_connectionTimeout >= k_fTimeoutDuration)
                {
                    PTUIDialogManager.QueueDialog(m_failedToConnectDialogDef, PTUIDialogManager.BackgroundMode.Blur);
                }
            }
        }
    }

    private void Refresh(bool force = false)
    { 
        // GC state is held at false here, so the GC panel always shows its connect text and
        // ContinueButtonPressed never records "GC".
        bool gsConnected = BackEnd.GetInstance().IsGameSparksLoggedIn;
        bool fbConnected = PTFacebook.IsLoggedIn();
        bool fbConnecting = PTFacebookInterface.GetInstance().LoggingInNow;
        bool gcConnected = false;
        bool gpgsConnected = PTGPGServicesManager.GetInstance().IsAuthenticated();

        if (force ||
            gsConnected != m_GSConnected ||
            fbConnected != m_FBConnected ||
            gcConnected != m_GCConnected ||
            gpgsConnected != m_GPGSConnected ||
            fbConnecting != m_FBConnecting)
        {
            m_GSConnected = gsConnected;
            m_FBConnected = fbConnected;
            m_GCConnected = gcConnected;
            m_FBConnecting = fbConnecting;
            m_GPGSConnected = gpgsConnected;
            
            // Continue is usable only with a back-end login and, for "EventDetails", with periodic
            // challenge data present.
            m_ContinueButton.GetComponent<UINavButton>().SetInteractable(m_GSConnected && IsAllowedToContinueToDestinationScreen());

            if (IsAllowedToContinueToDestinationScreen() && GameData.GetInstance().GetMultiplayerData().GetMultiplayerPeriodicChallenge() == null) 
            {
                SetMultiplayerPeriodicChallengeBeforeEnteringMultiplayerIfApplicable();
            }

            RefreshFacebookPanel(m_FBConnected, m_FBConnecting);
            RefreshGameCenterPanel(m_GCConnected);
            RefreshGameServicesPanel(m_GPGSConnected);
        }
    }

    private void RefreshFacebookPanel(bool connected, bool connecting)
    {
        m_FBConnectRoot.SetActive(!connected);
        m_FBConnectedRoot.SetActive(connected);

        if (!connected)
        {
            // Only reward if we are in a connectable state. This will avoid rewarding for the GameSparks
            // kickout issue.
            if(!connecting)
            { 
                GameDataPlayer player = GameData.GetInstance().GetPlayerData();

                // Until the player has received the Facebook incentive, the connect text includes
                // the hard-currency reward amount.
                if (!player.GetHasRecievedFacebookIncentive())
                {
                    m_FBMessage.text = string.Format(GameText.Get("STR_SOCIAL_FB_CONNECT_REWARD"), GameText.GetCurrencyString(ECurrencyType.Hard, CoreValues.Get().FacebookIncentiveHardCurrency));
                }
                else
                {
                    m_FBMessage.text = GameText.Get("STR_SOCIAL_FB_CONNECT");
                }
            }
            else
            {
                m_FBMessage.text = GameText.Get("STR_SOCIAL_CONNECTING");
            }
        }
        else
        {
            m_FBMessage.text = GameText.Get("STR_SOCIAL_FB_CONNECTED");
        }
    }

    private void RefreshGameCenterPanel(bool connected)
    {
        m_GCConnectRoot.SetActive(!connected);
        m_GCConnectedRoot.SetActive(connected);

        if (!connected)
        {
            m_GCMessage.text = GameText.Get("STR_SOCIAL_GC_CONNECT");
        }
        else
        {
            m_GCMessage.text = GameText.Get("STR_SOCIAL_GC_CONNECTED");
        }
    }

    private void RefreshGameServicesPanel(bool connected)
    {
        m_GPGSConnectRoot.SetActive(!connected);
        m_GPGSConnectedRoot.SetActive(connected);
        
        if (!connected)
        {
            m_GPGSMessage.text = GameText.Get("STR_SOCIAL_GPGS_CONNECT");
        }
        else
        {
            m_GPGSMessage.text = GameText.Get("STR_SOCIAL_GPGS_CONNECTED");
        }
    }
    
    
    public void ContinueButtonPressed()
    {
        GameDataPlayer player = GameData.GetInstance().GetPlayerData();

        // Records the first connected service in the order FB, GC, GPGS, or "Device" when none is
        // connected; RequiresLoginPopup later reads this value.
        if (m_FBConnected)
        {
            player.SetLastSocialLoginType("FB");
        }
        else if (m_GCConnected)
        {
            player.SetLastSocialLoginType("GC");
        }
        else if (m_GPGSConnected)
        {
            player.SetLastSocialLoginType("GPGS");
        }
        else
        {
            player.SetLastSocialLoginType("Device");
        }

        UIActions.GetInstance().GoToScreen(s_destinationScreen);
    }
    
    public void FBConnectPressed()
    {
        PTFacebook.Login();
        m_FBLoginAttempted = true;
    }

    public void GPGSConnectPressed()
    {
        PTGPGServicesManager.GetInstance().Authenticate(true);
        m_GPGSLoginAttempted = true;
    }

    public void GCConnectPressed()
    {
        PTUIDialogManager.QueueDialog(m_goToGCDialogDef, PTUIDialogManager.BackgroundMode.Blur);
    }

    public void GoToGameCenter()
    {
    }

    /// <summary>
    /// Returns true when neither FB nor GPGS is logged in, when the stored type is "None", or when
    /// the stored service is not logged in. For example, stored "FB" with only GPGS logged in gives
    /// true, while stored "Device" with FB logged in gives false.
    /// </summary>
    public static bool RequiresLoginPopup()
    {
        bool fbLoggedIn = PTFacebook.IsLoggedIn();
        bool gcLoggedIn = false;
        bool gpgsLoggedIn = PTGPGServicesManager.GetInstance().IsAuthenticated();

        if (!fbLoggedIn && !gpgsLoggedIn)
        {
            return true;
        }

        GameDataPlayer player = GameData.GetInstance().GetPlayerData();
        string socialLoginType = player.GetLastSocialLoginType();

        if (socialLoginType == "None")
        {
            return true;
        }

        if (socialLoginType == "FB" && !fbLoggedIn)
        {
            return true;
        }

        if (socialLoginType == "GC" && !gcLoggedIn)
        {
            return true;
        }

        if (socialLoginType == "GPGS" && !gpgsLoggedIn)
        {
            return true;
        }

        return false;
    }

    // We require this because the might not be coming from the map screen, which would segue straight into
    // Home as before.
    public static void SetDestinationScreen(string strDestScreen)
    {
        s_destinationScreen = strDestScreen;
    }

    /// <summary>
    /// Only the "EventDetails" destination has a gating condition; every other destination,
    /// including an empty one, is allowed.
    /// </summary>
    private bool IsAllowedToContinueToDestinationScreen()
    {
        if (s_destinationScreen.Equals("EventDetails"))
        {
            return GameData.GetInstance().GetMultiplayerData().HasPeriodicChallengeData();
        }

        return true;
    }

    private void SetMultiplayerPeriodicChallengeBeforeEnteringMultiplayerIfApplicable()
    {
        if (s_destinationScreen.Equals("EventDetails"))
        { 
            // Copies the multiplayer data's periodic challenge into the game's active challenge.
            GameData.GetInstance().SetActivePeriodicChallenge(GameData.GetInstance().GetMultiplayerData().GetMultiplayerPeriodicChallenge());
        }
    }
}
