/*
 * Drives the pause button. Releasing Escape calls the game's pause handler, but only while the
 * button is enabled and no level is loading. ToggleButton moves between enabled and disabled
 * through transitional states that Update completes. Each transition sets the button image alpha
 * to 1 or 0 in a single frame, and the button component is switched off only once disabling
 * completes.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDPause : MonoBehaviour {

    enum EHUDPauseState
    {
        Enabled,
        Enabling,
        Disabled,
        Disabling
    }

    [SerializeField]
    private Button m_button = null;

    [SerializeField]
    private Image m_ButtonImage = null;
    
    /// <summary>
    /// Defaults to Enabled, the first enum value, so the button starts enabled.
    /// </summary>
    private EHUDPauseState m_currentState;
	
	public bool IsEnabled()
	{
		return m_currentState == EHUDPauseState.Enabled;
	}

	void Start () {       
    }
    
    void Update ()
    {
        if(Input.GetKeyUp(KeyCode.Escape) && !Game.IsLevelLoading && m_currentState == EHUDPauseState.Enabled)
        {
            Game.GetInstance().PauseButtonPressed();
        }

        if(m_currentState == EHUDPauseState.Enabling)
        {
            Color currentColor = m_ButtonImage.color;
            Color newColor = currentColor;
            newColor.a = 1.0f;
            m_ButtonImage.color = newColor;

            // Always true right after the alpha is set, so Enabling completes on the same frame.
            if(newColor.a >= 1.0f)
            {
                m_currentState = EHUDPauseState.Enabled;
            }
        }
        else if(m_currentState == EHUDPauseState.Disabling)
        {
            Color currentColor = m_ButtonImage.color;
            Color newColor = currentColor;
            newColor.a = 0.0f;
            m_ButtonImage.color = newColor;

            if(newColor.a <= 0.0f)
            {
                m_currentState = EHUDPauseState.Disabled;
                m_button.enabled = false;
            }
        }
	}
	
	public void ToggleButton(bool enabled)
	{
		// Requests made during a transition or in the target state are ignored; enabling while
		// Disabling does nothing.
		if(enabled && m_currentState == EHUDPauseState.Disabled)
		{
			m_currentState = EHUDPauseState.Enabling;
			m_button.enabled = true;
		} 

		if(!enabled && m_currentState == EHUDPauseState.Enabled)
		{
			m_currentState = EHUDPauseState.Disabling;
		}
	}
}
