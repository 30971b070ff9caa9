/*
 * Pauses the game and shows the tutorial's melee-bar demo in place of the HUD melee bar until the
 * player taps after a minimum delay. OnEnter zeroes the time scale, sets the MeleePlayer tutorial
 * pause, swaps the bar displays, subscribes OnTap and marks the hint as shown on the parent.
 * OnExit and Hide undo the same steps. Process drives the demo animation and the skip timer with
 * unscaled time, since scaled time is frozen here.
 */
using UnityEngine;

public class MeleeTutorial_ShowMeleeBarInteraction : PTTutorialStage
{    
	private bool m_bDidTap;
    private MeleePlayer m_meleePlayer;

    [SerializeField]
    private float m_minTimeBeforeSkip = 2.0f;
    float skipTimer = 0.0f;

    #region PTTutorialStage Methods
    public override void OnEnter()
    {
        base.OnEnter();

        m_bDidTap = false;
        skipTimer = 0.0f;

        Game.GetInstance().GetTutorialHUD().ToggleDemoText(true);

        Player player = Game.GetInstance().GetPlayer();
        player.m_onTapDel += OnTap;
        
        //Pause Game & Toggle Stuff
        Time.timeScale = 0.0f;
        m_meleePlayer = Game.GetInstance().GetPlayer().GetMeleePlayer();
        m_meleePlayer.MeleeTutorialPause = true;
        
        Game.GetInstance().GetHUD().ToggleMeleeBar(false);
        Game.GetInstance().GetTutorialHUD().ToggleMeleeBarInteraction(true);

        ((MeleeTutorial)m_parentTutorial).didShowMeleeBarInteractionHint = true;
    }

    public override bool Process(float fTimeStep)
    {
        Update_MeleeBarInteractionAnim();
        // Unscaled delta is used because the time scale is 0 for this whole stage.
        skipTimer += Time.unscaledDeltaTime;
        if (skipTimer > m_minTimeBeforeSkip)
        {
            Game.GetInstance().GetTutorialHUD().ToggleDemoText(false);
        }

        if (m_bDidTap)
        {
            OnSucceeded();
        }

        return GetStageIsCompleted();
    }

    public override void OnExit()
    {
        base.OnExit();
        Game.GetInstance().GetTutorialHUD().ToggleMeleeBarInteraction(false);

        Game.GetInstance().GetHUD().ToggleMeleeBar(true);

        Player player = Game.GetInstance().GetPlayer();
        player.m_onTapDel -= OnTap;

        //Unpause Game & Toggle Stuff
        Time.timeScale = 1.0f;
        m_meleePlayer.MeleeTutorialPause = false;
    }

    public override void Hide()
    {
        base.Hide();
        Game.GetInstance().GetTutorialHUD().ToggleMeleeBarInteraction(false);

        Game.GetInstance().GetHUD().ToggleMeleeBar(true);

        Player player = Game.GetInstance().GetPlayer();
        player.m_onTapDel -= OnTap;

        //Unpause Game & Toggle Stuff
        Time.timeScale = 1.0f;
        m_meleePlayer.MeleeTutorialPause = false;
    }
    #endregion

    #region Callbacks
    public void OnTap()
    {
        // This check uses >= while Process uses >, so at exactly the limit a tap counts while the
        // demo text is still shown.
        if(skipTimer >= m_minTimeBeforeSkip)
            m_bDidTap = true;
    }

    void Update_MeleeBarInteractionAnim()
    {
        Game.GetInstance().GetTutorialHUD().UpdateMeleeBarInteractionAnim(Time.unscaledDeltaTime);
    }
    #endregion
}
