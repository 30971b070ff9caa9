using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

//--------------------------------------------------------------------
///
/// Preloader
/// Handles loading of OBB files and kicks off BootScene
/// If OBB manager successfully uses files, and no files need to be downloaded, then loading the game is nearly instant.
//--------------------------------------------------------------------
public class Preloader : MonoBehaviour
{
    /// <summary>
    /// Must be assigned before any permission is granted, since Update calls Begin and IsDone on it
    /// every frame once storage access is allowed.
    /// </summary>
    public OBBManager m_OBBManager;
    public GameObject m_uiRootDownloadingOBB;
    public GameObject m_uiPermissionRequestBackground;
    public GameObject m_uiRootPermissionReRequest;
    public GameObject m_uiRootPermisionBlocked;
    public PreloaderLocs m_preloaderLocalisation;
    
    /// <summary>
    /// Holds the most recently awakened Preloader; the localisation lookups reach their strings
    /// through it, so a Preloader must be awake before any prompt text is resolved.
    /// </summary>
    static Preloader s_instance = null;

    // permission request process
    bool m_permissionsOK = false;       // have all the permissions we need?
    bool m_permissionFirstTime = false; // first time?
    int m_firstTimePermissionRequests;  // how many times have we asked in this permission session?
    string m_requiredPermission = "android.permission.WRITE_EXTERNAL_STORAGE";
    PTAndroid.PermissionState m_permissionState = PTAndroid.PermissionState.UNKNOWN;

    // get singleton instance
    void Awake()
    {
        s_instance = this;
    }

    public static Preloader GetInstance()
    {
        return s_instance;
    }

    public PreloaderLocs GetLocsInstance()
    {
        return m_preloaderLocalisation;
    }

    void Start()
    {
    }

    /// <summary>
    /// Polls the permission state every frame until it is allowed, then waits on the expansion data
    /// and loads BootScene once it is done.
    /// </summary>
    void Update()
    {
        // we've not yet got the permissions we need
        if (m_permissionsOK == false)
        {
            // now we have the permission(s) we need?
            m_permissionsOK = CheckPermissions();
            // Begin is called only once, on the frame the permission first reads as allowed,
            // because after that m_permissionsOK stays true and this branch is never entered
            // again.
            if (m_permissionsOK)
            {
                // we now have permissions, so we can go ahead with linked assets
                m_OBBManager.Begin();
                m_uiRootDownloadingOBB.SetActive(true);
            }

            // back is an equivalent to quitting on android
            else if (Global.BackButtonPressed())
            {
                Application.Quit();
            }
        }

        // now that we have permissions, we can go ahead
        else
        {
            if (m_OBBManager.IsDone())
            {
                // LoadScene is called on every frame that IsDone reports true, until the scene
                // switch takes over.
                SceneManager.LoadScene("BootScene");
            }
        }
    }

    /// <summary>
    /// Shows the request panel for DENIED and FIRST_TIME, the blocked panel for DENIED_BLOCKED, and
    /// hides both for any other state.
    /// </summary>
    void RefreshUIState()
    {
        switch (m_permissionState)
        {
            case PTAndroid.PermissionState.DENIED_BLOCKED:
                m_uiPermissionRequestBackground.SetActive(true);
                m_uiRootDownloadingOBB.SetActive(false);
                m_uiRootPermissionReRequest.SetActive(false);
                m_uiRootPermisionBlocked.SetActive(true);
                break;

            case PTAndroid.PermissionState.DENIED:
            case PTAndroid.PermissionState.FIRST_TIME:
                m_uiPermissionRequestBackground.SetActive(true);
                m_uiRootDownloadingOBB.SetActive(false);
                m_uiRootPermissionReRequest.SetActive(true);
                m_uiRootPermisionBlocked.SetActive(false);
                break;

            // The downloading panel is left as it is here, because Update turns it on itself once
            // the permission is allowed.
            default:
                m_uiPermissionRequestBackground.SetActive(false);
                m_uiRootPermissionReRequest.SetActive(false);
                m_uiRootPermisionBlocked.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Returns true only when the permission is ALLOWED. The UI and the first-time flag are touched
    /// only when the state differs from the previous poll, so an unchanged state costs no extra
    /// work.
    /// </summary>
    public bool CheckPermissions()
    {
        PTAndroid.PermissionState permissionState = PTAndroid.GetPermissionState(m_requiredPermission);

        // has the permission state changed?
        if (permissionState != m_permissionState)
        {
            m_permissionState = permissionState;

            RefreshUIState();
            // The first change after a denial ends the first-time phase, so later requests are
            // treated as repeats.
            if (m_permissionFirstTime)
            {
                // any other requests will be repeat requests for that permission
                m_permissionFirstTime = false;
                PTAndroid.ClearFirstTimePermissionState(m_requiredPermission);
            }

            // we're only here if we've been asked for permission and declined, this time
            if (m_permissionState == PTAndroid.PermissionState.DENIED)
            {
                // Marks the start of a first-time session, so the next request can be counted.
                m_permissionFirstTime = true;
            }
        }

        return permissionState == PTAndroid.PermissionState.ALLOWED;
    }


    // -- UI callbacks

    public void ReRequestPermissionsButton()
    {
        // Request code 0 is passed with this single permission. The outcome is not read here; it
        // shows up on a later CheckPermissions poll.
        PTAndroid.RequestPermission( new string[] { m_requiredPermission }, 0 );

        // clear up first time request
        if (m_permissionFirstTime)
        {
            m_firstTimePermissionRequests++;
            // The second request in a session ends the first-time phase. For example, the first
            // press moves the count from 0 to 1 and changes nothing; the second press moves it to
            // 2 and clears the state.
            if (m_firstTimePermissionRequests > 1)
            {
                m_permissionFirstTime = false;
                PTAndroid.ClearFirstTimePermissionState(m_requiredPermission);
            }
        }
    }

    public void QuitButton()
    {
        Application.Quit();
    }
}
