/*
 * Succeeds once the player taps the melee threat indicator, which is reported through
 * OnTapMeleeThreatIndicator, or is found already in melee mode. OnExit unsubscribes the handler.
 * Hide turns off the tutorial HUD's holed background and tap prompt.
 */
using UnityEngine;

public class MeleeTutorial_TapOnMeleeIndicator : PTTutorialStage
{
    private bool m_bMeleeIndicatorTapped; 
    private Player m_player;

    #region PTTutorialStage Methods
    public override void OnEnter()
    {
        base.OnEnter();
        m_player = Game.GetInstance().GetPlayer();
        m_player.OnTapMeleeThreatIndicator += OnPlayerTappedMeleeIndicator;
        m_bMeleeIndicatorTapped = false;
    }

    public override bool Process(float fTimeStep)
    {
        // Fetches the player again if the cached reference is null, before reading melee mode.
        if ( null == m_player )
        {
            m_player = Game.GetInstance().GetPlayer();
        }

        // Being in melee mode counts as a tap even when the event never fired.
        if (m_player.IsInMeleeMode())
            m_bMeleeIndicatorTapped = true;

        if ( m_bMeleeIndicatorTapped )
        {
            OnSucceeded();
        }
        else
        {
            //Wait until the player taps ...
        }

        return GetStageIsCompleted();
    }

    public override void OnExit()
    {
        base.OnExit();
        Player player = Game.GetInstance().GetPlayer();
        player.OnTapMeleeThreatIndicator -= OnPlayerTappedMeleeIndicator;
    }

    public override void Hide()
    {
        base.Hide();
        TutorialHUD tutorialHUD = Game.GetInstance().GetTutorialHUD();

        tutorialHUD.ToggleBackgroundWithHole(false, Vector2.zero, ETutorialBackgroundHoleScale.Big);
        tutorialHUD.ToggleTapOnMeleeIndicator(false);
    }
    #endregion

    #region Callbacks
    public void OnPlayerTappedMeleeIndicator()
    {
        m_bMeleeIndicatorTapped = true;
    }
    #endregion
}
