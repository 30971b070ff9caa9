/*
 * Lets a waypoint-driven NPC lift off and land on Jump commands. On take-off it records its ground
 * position and stops moving; while hovering, each frame places it above that point by the
 * animator's Height value. The command counts as done for the sequencer when
 * OnAnimationReachedHover runs, or when OnAnimationLanded runs with a report flag of 1. Speed
 * commands are reported finished right after the base handling.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BehaviourHandlerMovementFelfurion : BehaviourHandlerWaypointMovement
{
    [SerializeField] private bool m_moveOnLanding;
    private Animator m_animator;

    [SerializeField] private bool m_isPatrolDemon;

    private bool m_hovering;
    [SerializeField] float m_hoverHeight = 2.0f;

    private Vector3 m_lastGroundPosition = Vector3.zero;

    public override void Init()
    {
        base.Init();
        m_animator = GetComponent<Animator>();
        SetIgnoreYInDirectionOrentation(true);
    }

    protected override void Update_Movement()
    {
        base.Update_Movement();

        // Height is read every frame but only used while hovering. Because it scales
        // m_hoverHeight, Height 0.5 with the default 2.0 puts the NPC 1 unit above its recorded
        // ground point.
        float height = m_animator.GetFloat("Height");
        if (m_hovering)
        {
            // This overwrites whatever position the base movement set this frame, so the NPC
            // cannot drift while airborne.
            transform.position = m_lastGroundPosition + Vector3.up * height * m_hoverHeight;
        }
    }

    public override void ProcessCommand(WaypointCommand waypComm)
    {
        base.ProcessCommand(waypComm);
        switch (waypComm.eWaypointCommand)
        {
            case EWPCommand.Jump:
                {
                    // Each Jump toggles the mode: take off when grounded, land when hovering.
                    HandleWaypointCommand_ChangeHoverMode();
                    break;
                }
        }
    }

    protected override void HandleWaypointCommand_SetMovementSpeed(WaypointCommand waypCom)
    {
        base.HandleWaypointCommand_SetMovementSpeed(waypCom);

        //If we've gotten here, tell the sequencer we're done
        AttackableWaypointNPC atkWaypNPC = m_Attackable as AttackableWaypointNPC;
        if (null != atkWaypNPC)
        {
            WaypointCommandSequencer sequencer = atkWaypNPC.GetWaypointCommandSequencer();
            if (null != sequencer)
            {
                sequencer.OnCurrentWaypointCommandFinished(EWPCommand.SetMovementSpeed);
            }
        }
    }

    private void HandleWaypointCommand_ChangeHoverMode()
    {
        if (m_hovering)
        {
            // m_hovering stays true until OnAnimationLanded runs, so the position keeps following
            // the animated Height down to the ground.
            m_animator.SetTrigger("Land");
        }
        else
        {
            // The ground point must be captured before Update_Movement starts offsetting from it.
            m_lastGroundPosition = m_Attackable.transform.position;
            SetTargetSpeedMultiplier(0.0f);
            m_hovering = true;
            m_animator.SetTrigger("FlyOff");
        }
    }

    private void OnAnimationLanded(int reportToSequencer)
    {
        m_hovering = false;
        if (m_moveOnLanding)
        {
            SetTargetSpeedMultiplier(1.0f);
        }
        // Only a flag of 1 ends the Jump command; any other value just lands the NPC.
        if (reportToSequencer == 1)
        {
            AttackableWaypointNPC atkWaypNPC = m_Attackable as AttackableWaypointNPC;
            if (null != atkWaypNPC)
            {
                WaypointCommandSequencer sequencer = atkWaypNPC.GetWaypointCommandSequencer();
                if (null != sequencer)
                {
                    sequencer.OnCurrentWaypointCommandFinished(EWPCommand.Jump);
                }
            }
        }
    }

    private void OnAnimationReachedHover()
    {
        AttackableWaypointNPC atkWaypNPC = m_Attackable as AttackableWaypointNPC;
        if (null != atkWaypNPC)
        {
            WaypointCommandSequencer sequencer = atkWaypNPC.GetWaypointCommandSequencer();
            if (null != sequencer)
            {
                sequencer.OnCurrentWaypointCommandFinished(EWPCommand.Jump);
            }
        }
    }

    private IEnumerator DelayedSetTargetSpeed(float delay)
    {
        yield return new WaitForSeconds(delay);
        SetTargetSpeedMultiplier(1.0f);
    }

    protected override void OnComingOutOfPause() {
        // Only patrol demons get full speed back after a pause; other NPCs keep their current
        // multiplier.
        if(m_isPatrolDemon)
            m_TargetSpeedMultiplier = 1.0f;
    }
}
