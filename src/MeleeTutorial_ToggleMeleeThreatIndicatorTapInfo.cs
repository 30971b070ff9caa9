/*
 * Shows or hides the tap-on-melee-indicator prompt and the holed background, chosen by a
 * serialized flag, and completes inside OnEnter. Showing places the prompt at the parent's threat
 * indicator. On level FD01 it also pulses the indicator and shows a knight image. Hiding turns
 * these off. Hide reverts the shown state only when the flag is set.
 */
using UnityEngine;

public class MeleeTutorial_ToggleMeleeThreatIndicatorTapInfo : PTTutorialStage
{
    [SerializeField] private bool ShowInfoEnabled = true;

    TutorialHUD m_tutHud;
    private const string c_FD01_LevelID = "FD01";

    #region PTTutorialStage Methods
    public override void OnEnter()
    {
        base.OnEnter();

        m_tutHud = Game.GetInstance().GetTutorialHUD();

        if (ShowInfoEnabled)
        {
            // Reads the indicator that the find stage stored on the parent, so it must be set
            // before this stage enters.
            Vector3 worldPos = ((MeleeTutorial)m_parentTutorial).ThreatIndicator.GetScreenPos();
            // Shifts the position so it is measured from the screen centre before canvas
            // conversion. On a 1920x1080 screen, (1200, 700) becomes (240, 160).
            worldPos -= new Vector3(Screen.width / 2, Screen.height / 2, 0);
            Vector2 pos = Game.GetInstance().GetHUD().ScreenCoordsToCanvasCoords( new Vector2( worldPos.x, worldPos.y) );
            m_tutHud.SetLocalPositionTapOnMeleeIndicator( pos );

            if(GameData.GetInstance().GetSelectedLevel().GetID() == c_FD01_LevelID)
            {
                ((MeleeTutorial)m_parentTutorial).ThreatIndicator.TogglePulsing(true);
                m_tutHud.LoadMeleeKnightImg();
                m_tutHud.ToggleMeleeKnightImg(true);
            }            

            m_tutHud.ToggleTapOnMeleeIndicator(true);

            // Adds the half screen size back, so the hole uses the unshifted screen position.
            m_tutHud.ToggleBackgroundWithHole(true, (Vector2)(worldPos + new Vector3(Screen.width / 2, Screen.height / 2, 0)), ETutorialBackgroundHoleScale.Big);
        }
        else
        {
            if (GameData.GetInstance().GetSelectedLevel().GetID() == c_FD01_LevelID)
            {
                ((MeleeTutorial)m_parentTutorial).ThreatIndicator.TogglePulsing(false);
                m_tutHud.ToggleMeleeKnightImg(false);
            }

            m_tutHud.ToggleBackgroundWithHole(false, Vector2.zero, ETutorialBackgroundHoleScale.Big);
            m_tutHud.ToggleTapOnMeleeIndicator(false);
        }

        OnSucceeded();
    }

    public override bool Process(float fTimeStep)
    {
        return GetStageIsCompleted();
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    public override void Hide()
    {
        base.Hide();

        if (ShowInfoEnabled)
        {
            if (GameData.GetInstance().GetSelectedLevel().GetID() == c_FD01_LevelID)
            {
                ((MeleeTutorial)m_parentTutorial).ThreatIndicator.TogglePulsing(false);
                m_tutHud.ToggleMeleeKnightImg(false);
            }

            m_tutHud.ToggleBackgroundWithHole(false, Vector2.zero, ETutorialBackgroundHoleScale.Big);
            m_tutHud.ToggleTapOnMeleeIndicator(false);
        }
    }
    #endregion 
}
