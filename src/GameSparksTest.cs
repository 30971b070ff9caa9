/*
 * Connects a Facebook login to GameSparks. Start creates the GameSparks host object, sends every
 * GameSparks message into a rolling text log and registers the Facebook login and logout
 * callbacks. A successful Facebook login only sets a pending flag. Update sends the Facebook
 * connect request once GameSparks is available and the plugin reports a login, then clears the
 * flag. Update also keeps the login and logout buttons in step with the login state, and logging
 * out disconnects GameSparks.
 */
using UnityEngine;
using System.Collections;
using GameSparks.Core;
using System.Collections.Generic;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class GameSparksTest : MonoBehaviour
{
    protected static PTModuleLog s_log = PTModuleLog.Create("GameSparksTest");

    [SerializeField] private GameObject m_fbLoginButton;
    [SerializeField] private GameObject m_fbLogoutButton;
    /// <summary>
    /// Login state from the previous frame, so the buttons are switched only when that state
    /// changes.
    /// </summary>
    private bool m_prevLogin;
    /// <summary>
    /// Stays set across frames until GameSparks and the Facebook plugin are both ready for the
    /// connect request.
    /// </summary>
    private bool m_requestLogin;

    System.Collections.Generic.Queue<string> m_myLogQueue = new System.Collections.Generic.Queue<string>(); // my debug thing
    string m_myLog = string.Empty;


    void Start()
    {
        GameObject go = new GameObject("[GameSparks]");
        go.AddComponent<GameSparksUnity>();
        GameSparks.Api.GSMessageHandler._AllMessages = HandleGameSparksMessageReceived;

        PTFacebook.Init(OnFBLogin, OnFBLogout, null);
        bool loggedIn = PTFacebook.IsLoggedIn();

        m_fbLoginButton.SetActive(!loggedIn);
        m_fbLogoutButton.SetActive(loggedIn);
        m_prevLogin = loggedIn;
        m_requestLogin = false;

        if(loggedIn)
        {
            // A session that is already logged in goes through the same callback, so the
            // GameSparks connect is still requested.
            OnFBLogin(true, false);
        }
    }

    void Update() 
    {
        bool loggedIn = PTFacebook.IsLoggedIn();

        if(m_prevLogin != loggedIn)
        {
            m_fbLoginButton.SetActive(!loggedIn);
            m_fbLogoutButton.SetActive(loggedIn);
            m_prevLogin = loggedIn;
        }

        if(m_requestLogin && GS.Available)
        {
            if(PTMultiPlatformFacebook.IsFBPluginLoggedIn)
            {
                new FacebookConnectRequest()
                    .SetAccessToken(PTFacebook.AccessToken)
                    .Send((response) =>
                          {
                              OnFBGSAuthenticated(response);
                          });
            
                m_requestLogin = false;
            }
        }
    }

    public void FBLogin()
    {
        PTFacebook.Login();
    }

    public void FBLogout()
    {
        PTFacebook.Logout();
    }

    private void OnFBLogout(bool result)
    {
        if(GS.Available)
        {
            GS.Disconnect();
        }
    }


    void RequestLogin()
    {
        m_requestLogin = true;
    }

    void OnFBLogin(bool result, bool isFirstLogin)
    {
        if(result)
        {
            RequestLogin();
        }
    }

    void OnFBGSAuthenticated(AuthenticationResponse response)
    {
    }

    void HandleGameSparksMessageReceived(GSMessage message)
    {
        HandleLog("MSG:" + message.JSONString);
    }

    void HandleLog(string logString) 
    {
        HandleLog(logString, null, LogType.Log);
    }

    void HandleLog(string logString, string stackTrace, LogType logType) 
    {
        // The queue holds at most 31 entries: once it has more than 30, the oldest is dropped
        // before the new one is added.
        if(m_myLogQueue.Count > 30)
        {
            m_myLogQueue.Dequeue();
        }
        m_myLogQueue.Enqueue(logString);
        m_myLog = string.Empty;
        // Each entry is put in front of the text built so far, so the newest message ends up at
        // the top, with a blank line between entries.
        foreach(string s in m_myLogQueue.ToArray())
        {
            m_myLog = s +"\n\n" + m_myLog;
        }
    }
}
