/*
 * Waits for a tap during melee while pulsing the first two chevrons of the HUD melee timing
 * indicator. OnEnter subscribes OnMeleeTap and caches both chevron transforms. Each Process scales
 * them from the animation curve before checking the tap flag. OnExit closes the central dialog,
 * unsubscribes and resets both chevrons to unit scale so they don't keep a curve value.
 */
using UnityEngine;

public class MeleeTutorial_MeleeTap : PTTutorialStage
{    
    public AnimationCurve m_chevronScaleAnimCurve;
    private float m_chevronScaleTimer = 0.0f;
    Transform[] MeleeBarIndicatorTops;

    private bool m_bDidMeleeTap;

    #region PTTutorialStage Methods
    public override void OnEnter()
    {
        base.OnEnter();
        m_chevronScaleTimer = 0f;
        m_bDidMeleeTap = false;

        MeleePlayer meleePlayer = Game.GetInstance().GetPlayer().GetMeleePlayer();
        meleePlayer.OnTapDuringMelee += OnMeleeTap;

        MeleeBarIndicatorTops = new Transform[2];
        MeleeBarIndicatorTops[0] = Game.GetInstance().GetHUD().m_MeleeTimingIndicator.m_AllChevrons[0].transform;
        MeleeBarIndicatorTops[1] = Game.GetInstance().GetHUD().m_MeleeTimingIndicator.m_AllChevrons[1].transform;

    }

    public override bool Process(float fTimeStep)
    {
        Update_MeleeBarChevronScale();

        if ( m_bDidMeleeTap )
        {
            OnSucceeded();
        }

        return GetStageIsCompleted();
    }

    public override void OnExit()
    {
        base.OnExit();

        Game.GetInstance().GetTutorialHUD().ToggleLargeCentralDialog(false, string.Empty, -1);
        MeleePlayer meleePlayer = Game.GetInstance().GetPlayer().GetMeleePlayer();
        meleePlayer.OnTapDuringMelee -= OnMeleeTap;

        //Fix Melee Bar Chevrons ...
        MeleeBarIndicatorTops[0].localScale = Vector3.one;
        MeleeBarIndicatorTops[1].localScale = Vector3.one;
        
    }

    protected override void OnSucceeded()
    {
        base.OnSucceeded();
    }

    #endregion

    #region Callbacks
    public void OnMeleeTap()
    {
            m_bDidMeleeTap = true;
    }

    private void Update_MeleeBarChevronScale()
    {
        // Unscaled time keeps the pulse running even if the time scale is 0. The timer wraps once
        // past 1, so 0.98 plus 0.05 gives 0.03, and the curve loops over about 0 to 1.
        m_chevronScaleTimer += Time.unscaledDeltaTime;
        if (m_chevronScaleTimer > 1)
            m_chevronScaleTimer -= 1;

        MeleeBarIndicatorTops[0].localScale = Vector3.one * m_chevronScaleAnimCurve.Evaluate(m_chevronScaleTimer);
        MeleeBarIndicatorTops[1].localScale = Vector3.one * m_chevronScaleAnimCurve.Evaluate(m_chevronScaleTimer);
    }
    #endregion

}
