/*
 * Counts the player's shield threat-indicator taps and finishes the stage once the configured
 * number is reached. OnEnter shows a top dialog with the remaining count and subscribes
 * OnShieldBlocked to the player's tap event, and OnExit unsubscribes it. Each tap updates or hides
 * the dialog, while Process polls the counter to report completion.
 */
using UnityEngine;

public class ShieldTutorial_BlockShieldXTimes : PTTutorialStage
{
    int m_shieldBlockedCounter;

    // exposed variables
    [SerializeField] int m_shieldBlockTimes = 1;
    [SerializeField] string StringIDMultiBlock = string.Empty;
    [SerializeField] string StringIDSingleBlock = string.Empty;

    /// <summary>
    /// Stage logic - is executed when stage is entered by the tutorial parent.
    /// </summary>
    public override void OnEnter()
    {
        base.OnEnter();

        int Count = m_shieldBlockTimes - m_shieldBlockedCounter;
        string SID = (Count > 1) ? StringIDMultiBlock : StringIDSingleBlock;

        Game.GetInstance().GetTutorialHUD().ToggleLargeTopDialog(true, SID, Count);
        Game.GetInstance().GetPlayer().OnTapShieldThreatIndicator += OnShieldBlocked;

        m_shieldBlockedCounter = 0;
    }

    public override bool Process(float fTimeStep)
    {
        if (m_shieldBlockedCounter >= m_shieldBlockTimes)
        {
            OnSucceeded();
        }
        return GetStageIsCompleted();
    }

    /// <summary>
    /// Stage logic - is executed when stage is exited.
    /// </summary>
    public override void OnExit()
    {
        // Unsubscribing here stops taps made after the stage ends from changing the counter or the
        // dialog.
        Game.GetInstance().GetPlayer().OnTapShieldThreatIndicator -= OnShieldBlocked;
        base.OnExit();
    }

    /// <summary>
    /// With m_shieldBlockTimes 3, the first tap leaves 2 and shows the multi-block text, the second
    /// leaves 1 and shows the single-block text, and the third hides the dialog.
    /// </summary>
    void OnShieldBlocked() 
    {
        m_shieldBlockedCounter++;

        if (m_shieldBlockedCounter >= m_shieldBlockTimes)
        {
            Game.GetInstance().GetTutorialHUD().ToggleLargeTopDialog(false, string.Empty);
        }
        else
        {
            int Count = m_shieldBlockTimes - m_shieldBlockedCounter;
            string SID = (Count > 1) ? StringIDMultiBlock : StringIDSingleBlock;

            Game.GetInstance().GetTutorialHUD().ToggleLargeTopDialog(true, SID, Count);
        }
    }

	public override void Hide()
	{
		base.Hide ();
		Game.GetInstance().GetTutorialHUD().ToggleLargeTopDialog(false, string.Empty);
	}
}
