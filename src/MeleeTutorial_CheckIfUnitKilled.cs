/*
 * Succeeds once the player's melee kills an enemy and fails after repeated misses. OnEnter resets
 * state and subscribes to four MeleePlayer events, and both OnExit and Hide remove the same four.
 * The callbacks only set flags or counters, which Process reads each step. A kill always wins.
 * Failure needs the miss count at the threshold and also a new melee bar started since the
 * previous step. On success, if the hint was shown, a saved show count goes up.
 */
using UnityEngine;

public class MeleeTutorial_CheckIfUnitKilled : PTTutorialStage    
{
    private bool m_meleeUnitKilled;
    private float m_amountMissedMeleeHits;
    /// <summary>
    /// Compared with &gt;=, and a successful hit resets the count, so with the default 2 two misses
    /// in a row arm a failure.
    /// </summary>
    [SerializeField] private float m_timesToMissHitBeforeRestart = 2;
    private bool m_startedNewMeleeBar;
    private MeleePlayer m_playerMelee;

    #region PTTutorialStage Methods
    public override void OnEnter()
    {
        base.OnEnter();
        m_meleeUnitKilled = false;
        m_amountMissedMeleeHits = 0;
        m_startedNewMeleeBar = false;
        m_playerMelee = Game.GetInstance().GetPlayer().GetMeleePlayer();

        m_playerMelee.OnMeleeHitMissed += OnMeleeHitMiss;
        m_playerMelee.OnStartShowingMeleeBar += OnMeleeBarStarted;
        m_playerMelee.OnMeleeHitSuccess += OnMeleeHitSuccess;
        m_playerMelee.OnMeleeKill += OnMeleeKillEnemy;
    }

    public override bool Process(float fTimeStep)
    {
        if (m_meleeUnitKilled)
        {
            OnSucceeded();
        }
        else if (m_amountMissedMeleeHits >= m_timesToMissHitBeforeRestart && m_startedNewMeleeBar)
        {
            OnFailed();
        }
        // Cleared every step so failure fires only on the step right after OnMeleeBarStarted. For
        // example, miss, miss, then the next bar appearing fails the stage.
        m_startedNewMeleeBar = false;

        return GetStageIsCompleted();
    }

    public override void OnExit()
    {
        base.OnExit();
        m_playerMelee.OnMeleeHitMissed -= OnMeleeHitMiss;
        m_playerMelee.OnStartShowingMeleeBar -= OnMeleeBarStarted;
        m_playerMelee.OnMeleeHitSuccess -= OnMeleeHitSuccess;
        m_playerMelee.OnMeleeKill -= OnMeleeKillEnemy;
    }

    public override void Hide()
    {
        base.Hide();

        m_playerMelee.OnMeleeHitMissed -= OnMeleeHitMiss;
        m_playerMelee.OnStartShowingMeleeBar -= OnMeleeBarStarted;
        m_playerMelee.OnMeleeHitSuccess -= OnMeleeHitSuccess;
        m_playerMelee.OnMeleeKill -= OnMeleeKillEnemy;
    }

    protected override void OnSucceeded()
    {
        base.OnSucceeded();

        if (((MeleeTutorial)m_parentTutorial).didShowMeleeBarInteractionHint)
        {
            GameDataTutorials gameDataTut = GameData.GetInstance().GetTutorials();
            gameDataTut.MeleeTutorial_MeleeBarInteractionHintShowCount++;
        }
    }

    #endregion

    #region Callbacks
    public void OnMeleeKillEnemy()
    {
        m_meleeUnitKilled = true;
    }

    public void OnMeleeHitMiss()
    {
        m_amountMissedMeleeHits++;
        // Any hit result, miss or success, closes the large central dialog.
        Game.GetInstance().GetTutorialHUD().ToggleLargeCentralDialog(false, string.Empty, -1);
    }

    public void OnMeleeHitSuccess()
    {
        m_amountMissedMeleeHits = 0;
        Game.GetInstance().GetTutorialHUD().ToggleLargeCentralDialog(false, string.Empty, -1);
    }

    public void OnMeleeBarStarted()
    {
        m_startedNewMeleeBar = true;
    }
    #endregion
}
