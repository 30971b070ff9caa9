/*
 * Suspends and restores the Unity side of the game around an outside interruption.
 * PauseUnityContext disables enabled cameras, freezes time, silences sound and music, then raises
 * OnPauseUnityContext. ResumeUnityContext reverses these steps and raises OnResumeUnityContext.
 * The cameras that were switched off are held in m_cachedCameras between the two calls, so a pause
 * must come before the resume.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThirdPartyGamePause : MonoBehaviour
{
    /// <summary>
    /// Set only by the first Awake; later instances leave it unchanged, and GetInstance returns
    /// null until one has woken.
    /// </summary>
    private static ThirdPartyGamePause s_instance = null;

    public delegate void PauseUnityContext_Event();
    public static event PauseUnityContext_Event OnPauseUnityContext;

    public delegate void ResumeUnityContext_Event();
    public static event ResumeUnityContext_Event OnResumeUnityContext;

    List<Camera> m_cachedCameras = new List<Camera>();

    void Awake()
    {
        if (s_instance == null)
        {
            s_instance = this;
        }
    }

    public static ThirdPartyGamePause GetInstance()
    {
        return s_instance;
    }

    public void PauseUnityContext()
    {
        ToggleEnabledCameras(false);
        Time.timeScale = 0;
        PTAudio.SetMasterVolume(0);
        PTAudio.MuteSoundEffects(true);
        PTMusic.SetMasterVolume(0);
        if (OnPauseUnityContext != null)
            OnPauseUnityContext();
    }

    public void ResumeUnityContext()
    {
        ToggleEnabledCameras(true);
        // Time stays frozen if the game was already in PreMission or Paused, so resuming does not
        // start play that the player had halted.
        if (Game.GetInstance() != null &&
            (Game.GetInstance().GetState() == Game.EState.PreMission ||
             Game.GetInstance().GetState() == Game.EState.Paused))
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
        // Volumes come back from the saved settings, not from values recorded at pause.
        GameDataSettings settings = GameData.GetInstance().GetSettings();
        PTAudio.SetMasterVolume(settings.SfxVolume);
        PTAudio.MuteSoundEffects(false);
        PTMusic.SetMasterVolume(settings.MusicVolume);

        if (OnResumeUnityContext != null)
            OnResumeUnityContext();
    }

    private void ToggleEnabledCameras(bool enable)
    {
        if (!enable)
        {
            m_cachedCameras.Clear();
            Camera[] cameras = FindObjectsOfType<Camera>();
            if (cameras != null)
            {
                for (int i = 0; i < cameras.Length; ++i)
                {
                    if (cameras[i].enabled)
                    {
                        cameras[i].enabled = false;
                        m_cachedCameras.Add(cameras[i]);
                    }
                }
            }
        }
        else if (enable)
        {
            if (m_cachedCameras != null)
            {
                for (int i = 0; i < m_cachedCameras.Count; ++i)
                {
                    m_cachedCameras[i].enabled = true;
                }
            }
            // Emptying the list means a second resume re-enables nothing.
            m_cachedCameras.Clear();
        }
    }
}
