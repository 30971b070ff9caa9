using UnityEngine;

/// <summary>
/// For executing a PTTweenerExtended in realtime when the game is not playing in the preview proving that its working exactly as it would in game.
/// </summary>

#if UNITY_EDITOR

[ExecuteInEditMode]
#endif

public class PTTweenPreview : MonoBehaviour
{
#if UNITY_EDITOR

    //---------------------------------------------------------------------
    #region VARIABLES
    
    public enum State
    {
        OFF,
        PLAYING,
        PAUSED,
        REWINDING
    }

    private float m_deltaTime;
    private float m_lastRealtime;
    #pragma warning disable CS0618

    private bool m_bWasPlayingLastFrame = false;

    public PTTweenerExtended PreviewTarget;//can also be a sequence

    public State m_state = State.OFF;

    #endregion
    //---------------------------------------------------------------------
    #region MONOBEHAVIOUR

    void OnEnable()
    {
        m_lastRealtime = Time.realtimeSinceStartup;
        UnityEditor.EditorApplication.update += OnEditorUpdateDelegate;
    }

    void OnDisable()
    {
        UnityEditor.EditorApplication.update -= OnEditorUpdateDelegate;

        if (PreviewTarget != null && Application.isPlaying == false)
        {
            PreviewTarget.EDITOR_ResetToEnd();
        }
    }
    #pragma warning restore CS0618
    #endregion
    //---------------------------------------------------------------------
    #region TWEEN FUNCTIONS

    void OnEditorUpdateDelegate()
    {
        if (PreviewTarget == null)
            return;

        // controls -----------------------------------------------

        // playing   -> paused
        // paused    -> playing
        // rewinding -> playing

        // playing/paused -> rewinding

        m_deltaTime = (Time.realtimeSinceStartup - m_lastRealtime);
        m_lastRealtime = Time.realtimeSinceStartup;

        if (m_state == State.PLAYING && Input.GetKeyDown(KeyCode.P))
        {
            // pause
            m_state = State.PAUSED;
        }
        else if (m_state == State.PAUSED && Input.GetKeyDown(KeyCode.P))
        {
            // play
            m_state = State.PLAYING;
        }
        else if (m_state == State.REWINDING && Input.GetKeyDown(KeyCode.P))
        {
            // play
            m_state = State.PLAYING;
        }
        else if (Input.GetKeyDown(KeyCode.R))
        {
            // rewind
            m_state = State.REWINDING;
        }
        else if (m_state == State.REWINDING && Input.GetKeyDown(KeyCode.E))
        {
            // play
            m_state = State.PLAYING;
        }
        else if (m_state == State.PLAYING && Input.GetKey(KeyCode.Space))
        {
            // hold - advance frame
            m_state = State.PAUSED;
            PreviewTarget.EDITOR_UpdatePreview(m_deltaTime);
        }
        else if (m_state == State.PAUSED && Input.GetKey(KeyCode.Space))
        {
            // hold - advance frame back
            m_state = State.PAUSED;
            PreviewTarget.EDITOR_UpdatePreview(-m_deltaTime);
        }

        // update routine -----------------------------------------

        if (Application.isPlaying)
        {
            // automatically turn off when entering play mode
            m_state = State.OFF;
            PreviewTarget.EDITOR_ResetToEnd();
            m_bWasPlayingLastFrame = true;

        }
        else if (m_state == State.PLAYING)
        {
            if (m_bWasPlayingLastFrame == false)
                PreviewTarget.EDITOR_InitForPreview();
            // play forwards
            PreviewTarget.EDITOR_UpdatePreview(m_deltaTime);

            for (int i = 0; i < PreviewTarget.m_triggerSFX.Count; i++)
                PreviewTarget.m_triggerSFX[i].Pending = true;

            for (int i = 0; i < PreviewTarget.m_triggerPFX.Count; i++)
                PreviewTarget.m_triggerPFX[i].Pending = true;

            m_bWasPlayingLastFrame = true;
        }
        else if (m_state == State.PAUSED)
        {
            if (m_bWasPlayingLastFrame == false)
                PreviewTarget.EDITOR_InitForPreview();
            // play nothing
            PreviewTarget.EDITOR_UpdatePreview(0f);
            m_bWasPlayingLastFrame = true;
        }
        else if (m_state == State.REWINDING)
        {
            float rate = 1f / PreviewTarget.duration;
            // rewind - go backwards quicker
            PreviewTarget.EDITOR_UpdatePreview(-m_deltaTime * rate * 4);
            m_bWasPlayingLastFrame = true;
        }
    }

    #endregion


#endif
}
