/*
 * Extends the level action sequencer for cutscenes. Begin marks this as the active cutscene,
 * restricts the player, and runs the base action list. Update restores the player once the base
 * reports finished. Separately, a timeline of FightSequence_TimelineAction entries fires each
 * entry once, after elapsed time passes its m_time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One timed step of the cutscene timeline; m_action selects which of the other fields are used.
/// </summary>
[Serializable]
public class FightSequence_TimelineAction
{
	public FSAction	m_action;

	public float 	m_time;

	public string 	m_animTrigger = string.Empty;
	public Animator m_anim;

	public string 	m_audioID = string.Empty;
	public Transform m_audioTransform;

	public ParticleSystem m_particles;

	public GameObject m_ObjectToDestroy;

	public GameObject m_CharacterFXObject;
	public string m_CharacterFXEffectID;

	public bool 	m_triggered = false;
}

public class CutsceneSequencer : LevelActionSequencer
{
	private const float k_fHandleSize = 0.75f;
	private const float k_fHandleSpacing = 0.35f;

	/// <summary>
	/// Set by Begin and cleared in Update when the sequence finishes; IsActive reads it.
	/// </summary>
	private static CutsceneSequencer s_ActiveCutscene = null;

	[SerializeField]
	private bool m_PlayerTakesDamage = false;

	[SerializeField]
	private bool m_EnemiesAttack = true;

	public bool PlayerTakesDamage { get{return m_PlayerTakesDamage;} set{m_PlayerTakesDamage = value;} }
	public bool EnemiesAttack { get{return m_EnemiesAttack;} set{m_EnemiesAttack = value;} }

	public List<FightSequence_TimelineAction> m_FSActions = new List<FightSequence_TimelineAction>();

	private List<LevelAction> m_ProcessingActions = new List<LevelAction>();

	private bool m_sequenceStarted = false;
	private float m_timeLineTimer = 0;

	#region API

	public static bool IsActive
	{
		get
        {
            if (s_ActiveCutscene != null) {
                return s_ActiveCutscene.IsProcessing;
            }
            return false;
		}
	}

	public override void Begin ()
	{
		s_ActiveCutscene = this;
		EnablePlayerFlags(false);

		base.Begin ();
		
		m_IsDone = true;
		
		m_ProcessingActions.Clear();
		m_ProcessingActions = m_LevelActionList.GetLevelActions();

		m_sequenceStarted = true;
		m_timeLineTimer = 0f;

		Game.GetInstance().GetHUD().TriggerCutsceneWeaponsDisabledText();

		Game.GetInstance().GetPlayer().GetFootStepAudio().ResetAudioToMax();

		Game.GetInstance().GetCameraManager().ZoomInOn(Vector2.zero, 0f, true);
	}

	public override void Update()
	{
		if (m_eState == EState.Processing)
		{
			base.Update();

			if (IsFinished)
			{
				EnablePlayerFlags(true);
				s_ActiveCutscene = null;
			}

			ScoreData.GetInstance().FreezeMultiplierForCutscene();
		}

		// Called outside the state check, so once Begin has started the timeline, it keeps
		// advancing after the action list finishes.
		Update_FightSequence();
	}

	#endregion

#region Internals

	private void EnablePlayerFlags(bool enable)
	{
		Player activePlayer = Game.GetInstance().GetPlayer();
		if (activePlayer != null)
		{
			// When enemies do not attack, the whole attackable component is toggled. Only
			// otherwise, and only when PlayerTakesDamage is false, is damage alone toggled.
			if (!EnemiesAttack)
			{
				(activePlayer.GetComponent<AttackableObject>() as Behaviour).enabled = enable;
			}
			else if (!PlayerTakesDamage)
			{
				activePlayer.GetComponent<AttackableObject>().EnableDamage(enable);
			}

			activePlayer.EnableShooting = enable;
		}
	}

	private void Update_FightSequence()
	{
		if(!m_sequenceStarted)
		{
			return;
		}

		m_timeLineTimer += Time.deltaTime;

		foreach ( FightSequence_TimelineAction action in m_FSActions )
		{
			if ( !action.m_triggered )
			{
				// The timer has already been increased this frame, so an action at time 0 fires on
				// the first frame with a positive deltaTime.
				if ( action.m_time < m_timeLineTimer )
				{
					TriggerTimelineAction(action);

				}
			}
		}
	}

	private void TriggerTimelineAction(FightSequence_TimelineAction action)
	{
		switch (action.m_action)
		{
			case FSAction.Anim:
				if(action.m_anim == null)
				{
					// An animation step with no Animator falls back to the player's Animator.
					action.m_anim = Game.GetInstance().GetPlayer().GetComponent<Animator>();
				}
				if(action.m_anim != null)
				{
					if(!string.IsNullOrEmpty(action.m_animTrigger))
					{
						action.m_anim.SetTrigger(action.m_animTrigger);
					}
				}
				break;
			case FSAction.SFX:
				if(action.m_audioTransform != null)
				{
					if(!string.IsNullOrEmpty(action.m_audioID))
					{
						PTAudio.GetInstance().Play(action.m_audioID, action.m_audioTransform.position, false);
					}
				}
				break;
			case FSAction.FX:
				if(action.m_particles != null)
				{
					action.m_particles.Play();
				}
				break;
			case FSAction.Destroy:
				if(action.m_ObjectToDestroy != null)
				{
					Destroy(action.m_ObjectToDestroy);
				}
				break;
			case FSAction.CharacterFX:
				if(action.m_CharacterFXObject != null)
				{
					CharacterEffects effects = action.m_CharacterFXObject.GetComponent<CharacterEffects>();
					if(effects != null)
					{
						effects.Spawn(action.m_CharacterFXEffectID);
					}
				}
			break;
		}

		// Marked even when its target was missing, so each step is attempted once only.
		action.m_triggered = true;
	}

	public void SortFightSequenceActionsByTime()
	{
		// Sorts ascending by m_time. Firing does not depend on this order, because every entry is
		// checked each frame.
		m_FSActions.Sort((FightSequence_TimelineAction x, FightSequence_TimelineAction y) =>
		                 					{
			if (x.m_time == y.m_time)
			{
				return 0;
			}
			else if (x.m_time > y.m_time)
			{
				return 1;
			}
			else
			{
				return -1;
			}
		});
	}
#endregion
}
