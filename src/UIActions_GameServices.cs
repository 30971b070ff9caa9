/*
 * Handlers for UI buttons that sign the player in or out of Facebook and the PTGPGServicesManager
 * service, invite friends, and open achievements or leaderboards. Awake stores the first instance
 * in a static field, which GetInstance returns. The Facebook handlers share
 * ReportedFacebookConnectivity, which queues a no-connection dialog and makes them return early
 * when offline. The services-manager handlers do nothing at all when offline. Each login handler
 * checks the current state and then calls the opposite action, either login or logout.
 */
using UnityEngine;



public class UIActions_GameServices: MonoBehaviour
{
    public void Awake()
    {
        // Only the first instance to wake is kept; later instances leave s_instance unchanged, and
        // the private field is never reset here.
        if (s_instance == null)
        {
            s_instance = this;
        }
    }

    public static UIActions_GameServices GetInstance()
    {
        return s_instance;
    }

    public void ConfigureFacebookLogin()
    {
        // When offline, the helper has already queued the dialog, so the toggle is simply skipped.
        if (ReportedFacebookConnectivity())
            return;

        bool loggedIn = PTFacebook.IsLoggedIn();
        if (loggedIn)
        {
            PTFacebook.Logout();
        }
        else
        {
            PTFacebook.Login();
        }
    }

    public void ConfigureGPGSLogin()
    {
        PTGPGServicesManager gpgsManager = PTGPGServicesManager.GetInstance();

        if (PTInternet.IsConnected())
        {
            // Signing out sets the player's cancelled-login flag to true before the sign-out call.
            // Signing in sets the flag back to false before authenticating.
            if (gpgsManager.IsAuthenticated())
            {
                GameData.GetInstance().GetPlayerData().SetHasEverCancelledGPGSLogin(true);
                gpgsManager.SignOut();
            }
            else
            {
                GameData.GetInstance().GetPlayerData().SetHasEverCancelledGPGSLogin(false);
                gpgsManager.Authenticate(true);
            }
        }
    }

    public void FacebookLoginOrInvite()
    {
        if (ReportedFacebookConnectivity())
            return;

        // A logged-in player gets the invite flow; anyone else is sent to login first, and the
        // invite is not issued in the same press.
        bool loggedIn = PTFacebook.IsLoggedIn();
        if (loggedIn)
        {
            PTFacebook.InviteFriends();
        }
        else
        {
            PTFacebook.Login();
        }
    }

    /// <summary>
    /// Returns true when offline, after queuing the listed "DialogDef_NoConnectionToFacebook"
    /// dialog with a blurred background and 0.0f as the last argument. The return value lets
    /// callers stop early.
    /// </summary>
    bool ReportedFacebookConnectivity()
    {
        bool disConnected = !PTInternet.IsConnected();
        if (disConnected)
        {
            PTUIDialogDefinition def = PTUIDialogManager.GetListedDialogDef( "DialogDef_NoConnectionToFacebook" );
            PTUIDialogManager.QueueDialog( def, PTUIDialogManager.BackgroundMode.Blur, 0.0f );
        }
        return disConnected;
    }

    public void EnterAchievements()
    {
        print("Starting Achievements process... ");
        if (PTInternet.IsConnected())
        {
            // An unauthenticated player gets an authentication request instead of the achievements
            // list.
            if (PTGPGServicesManager.GetInstance().IsAuthenticated())
            {
                AchievementManager.ShowAchievements();
            }
            else
            {
                PTGPGServicesManager.GetInstance().Authenticate(true);
            }
        }
    }

    public void EnterLeaderboards()
    {
        print("Starting Leaderboards process... ");
        if (PTInternet.IsConnected())
        {
            // Same flow as EnterAchievements: leaderboards only when authenticated, otherwise an
            // authentication request.
            if (PTGPGServicesManager.GetInstance().IsAuthenticated())
            {
                LeaderboardManager.ShowLeaderboards();
            }
            else
            {
                PTGPGServicesManager.GetInstance().Authenticate(true);
            }
        }
    }


    void PromptGameCenterDisabled()
    {
        // The as-cast yields null unless the current screen is a UIScreen_Settings, so the error
        // dialog is only triggered from that screen.
        UIScreen_Settings currentSettingsScreen = PTUIScreenManager.GetInstance().GetCurrentScreen() as UIScreen_Settings;
        if (currentSettingsScreen != null)
        {
            currentSettingsScreen.TriggerNetworkServicesErrorDialog();
        }
    }

    void ReAuthenticateGameCenter()
    {
    }

    public void ConfigureTwitterLogin()
    {
        print("Starting Twitter log in/out process... ");
    }

    public void SignInOutOfPlatformServices()
    {
        print("Starting platform services log in/out process... ");
    }

    public void OpenDevicePlatformServices()
    {
    }

    /// <summary>
    /// Unlike FacebookLoginOrInvite, this calls InviteFriends directly, with no connectivity or
    /// login check.
    /// </summary>
    public void InviteFBFriends()
    {
        PTFacebook.InviteFriends();
    }
   
    static private UIActions_GameServices s_instance = null;
}
