/*
 * Runs a timed melee exchange between the player and one enemy. BeginMelee lines both characters
 * up, picks a camera, sets the tap timing windows from a difficulty worked out from the player's
 * melee damage, and enables the component. Each Update advances one shared animation timer and
 * samples the player, power fist, enemy and camera clips on up to four tracks, fading from the
 * default track to the outcome track, while ProcessPlayerActions watches the tap window. OnTap, or
 * the window running out, calls SetActionState, which computes damage ahead of time and picks the
 * outcome track; that track's Impact event then applies the damage through ProcessImpact. When the
 * outcome clip ends, a continue outcome starts the enemy's next sequence, and a kill or death ends
 * the melee and raises OnMeleeEnded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[Serializable]
public class MeleePlayer : MeleeAnimator
{
	/// <summary>
	/// Gives the player's base damage for a level through GetPlayerAttackDamage, which fills the
	/// shared m_AttackInfo.
	/// </summary>
	public AttackDef AttackDefiniton;
	/// <summary>
	/// Once the counted misses reach this number, ProcessPlayerActions rebuilds and shows the
	/// interaction tutorial and sets the count back to zero.
	/// </summary>
	private const int k_missCountBeforeShowingMeleeInteractionTutorial = 3;
	/// <summary>
	/// Waiting comes before the tap window and Active lasts while inside it. Success and Failure
	/// are final for a sequence: SetActionState ignores later changes until Update or BeginMelee
	/// puts the state back to Waiting.
	/// </summary>
	public enum EMeleeActionState
	{
		Waiting,
		Active,
		Success,
		Failure
	}
	public delegate void OnMelee();
	public delegate void OnMeleeFightTap();
	/// <summary>
	/// Raised at the end of every OnTap call, whether or not the tap counted.
	/// </summary>
	public MeleePlayer.OnMeleeFightTap OnTapDuringMelee;
	private static PTModuleLog s_Log = PTModuleLog.Create("MeleePlayer");
	private Player m_Player;
	private MeleeEnemy m_MeleeEnemy;
	private AttackableObject m_EnemyAttackable;
	private MeleeSequence m_CurrentSequence;
	/// <summary>
	/// Lies in 0..2, with 1 as the middle setting. BeginMelee sets it from the ratio of player
	/// damage to the enemy's threshold, and SetDifficulty turns it into window sizes.
	/// </summary>
	private float m_fCurrentDifficulty = 1f;
	private Animation m_PlayerAnimation;
	private Animation m_PowerFistAnimation;
	private Animation m_EnemyAnimation;
	private Animation m_CameraAnimation;
	/// <summary>
	/// Each of these arrays is indexed by EMeleeTrack value, not by position in the sequence. An
	/// entry stays null when the sequence has no clip for that track.
	/// </summary>
	private AnimationState[] m_PlayerAnims = new AnimationState[4];
	private AnimationState[] m_PowerFistAnims = new AnimationState[4];
	private AnimationState[] m_EnemyAnims = new AnimationState[4];
	private AnimationState[] m_CameraAnims = new AnimationState[4];
	private float m_fAnimTimer;
	private float m_fAnimStartTime;
	private int m_iActiveCameraIdx;
	/// <summary>
	/// Index asked for by the enemy. The default of -1 is never among the valid indices, so the
	/// first pick falls through to a random camera.
	/// </summary>
	private int m_iRequestedCameraIdx = -1;
	private bool m_noValidCameras;
	private bool m_bConfinedSpace;
	private bool m_powerFistActive;
	private EMeleeTrack m_eDefaultTrack;
	/// <summary>
	/// Track the sequence ends on. It is reset to the default track in InitSequence, and
	/// SetActionState changes it once the exchange is decided.
	/// </summary>
	private EMeleeTrack m_eOutcomeTrack = EMeleeTrack.Miss_Die;
	/// <summary>
	/// Fade weight from the default track (0) to the outcome track (1).
	/// </summary>
	private float m_fTrackLerp;
	/// <summary>
	/// Count of finished exchanges. Zero means the opening exchange, which gets the charge
	/// multiplier and keeps the enemy-first-strike flag.
	/// </summary>
	private int m_iSequenceCount;
	/// <summary>
	/// Damage is worked out when the outcome is decided but only applied when ProcessImpact runs,
	/// and then set back to zero.
	/// </summary>
	private float m_fPlayerDamageToApply;
	private float m_fEnemyDamageToApply;
	/// <summary>
	/// These counters index the matching multiplier arrays. The index is clamped to the last entry,
	/// so later attacks reuse the final multiplier.
	/// </summary>
	private int m_iSuccessfulPlayerAttacks;
	private int m_iSuccessfulEnemyAttacks;
	private float[] m_aPlayerDamageMultipliers;
	private float[] m_aEnemyDamageMultipliers;
	private float m_fPlayerChargeDamageMultiplier = 2f;
	private bool m_bCriticalHit;
	private Vector3 m_vWorldCentrePoint = Vector3.zero;
	private MeleePlayer.EMeleeActionState m_eActionState;
	/// <summary>
	/// Seconds from the current timer to the target time. Positive means the tap is early, negative
	/// means late.
	/// </summary>
	private float m_fActionTimeOffset;
	private bool m_bMeleeOver;
	private bool m_bPlayerActionsOver;
	private bool m_bImpactProcessed;
	private bool m_bEnemyFirstStrike;
	private bool m_isJoustingMelee;
	private AttackInfo m_AttackInfo = new AttackInfo();
	/// <summary>
	/// Each of these tables has three entries, for difficulty 0, 1 and 2. SetDifficulty blends
	/// between two neighbouring entries.
	/// </summary>
	private float[] m_afDisplayTimeBefore = new float[]
	{
		1.5f,
		1f,
		0.75f
	};
	private float[] m_afHitWindowDuration = new float[]
	{
		0.3f,
		0.125f,
		0.015f
	};
	private float[] m_afCritWindowDuration = new float[]
	{
		0.1f,
		0.035f,
		0.005f
	};
	private float[] m_afFistWindowDuration = new float[]
	{
		0.2f,
		0.075f,
		0.01f
	};
	/// <summary>
	/// Fractions of MaxAnimStartTime. Later sequences start at a random point between the min and
	/// max skip.
	/// </summary>
	private float[] m_afMinSkip = new float[]
	{
		0f,
		0.125f,
		0.5f
	};
	private float[] m_afMaxSkip = new float[]
	{
		0f,
		0.65f,
		1f
	};
	private float m_fActionWindowDisplayTimeBefore;
	private float m_fActionWindowInputTime = 0.2f;
	private float m_fActionWindowInputCritTime = 0.1f;
	private float m_fMinAnimSkip;
	private float m_fMaxAnimSkip;
	/// <summary>
	/// Set to 1 by BeginSlowMotion and counted down to zero in real time by Update.
	/// </summary>
	private float m_fSlowMotionTimer;
	/// <summary>
	/// When set, Update slows time to a stop at the target moment until a qualifying tap clears
	/// this flag.
	/// </summary>
	private bool m_bFreezeUntilAction;
	private bool m_bFreezeInCritZone = true;
	private MeleeDef m_MeleeDef;
	private AudioSource m_MeleeAudioSrc;
	public Transform WeaponTransform;
	public Transform ChestTransform;
	public GameObject m_meleeInteractionTutorialPrefab;
	private GameObject m_meleeInteractionTutorial;
	private bool m_bMeleeTutorialIsPaused;
	/// <summary>
	/// Used so that OnStartShowingMeleeBar fires only on the first frame of an unresolved state.
	/// </summary>
	private bool m_isShowingMeleeBar;
	private int m_tapMissCount;
	public bool MeleeTutorialPause
	{
		get
		{
			return this.m_bMeleeTutorialIsPaused;
		}
		set
		{
			this.m_bMeleeTutorialIsPaused = value;
		}
	}
	public MeleePlayer.OnMelee OnMeleeEnded;
	public MeleePlayer.OnMelee OnMeleeHitMissed;
	public MeleePlayer.OnMelee OnMeleeHitSuccess;
	public MeleePlayer.OnMelee OnMeleeKill;
	public MeleePlayer.OnMelee OnStartShowingMeleeBar;
	/// <summary>
	/// m_abEventFired has one entry per event of m_CurrentEventTrack. Both are replaced together in
	/// StartEventTracking.
	/// </summary>
	private MeleeAnimTrack m_CurrentEventTrack;
	private bool[] m_abEventFired;
	/// <summary>
	/// Looks up Player before the base Awake runs. The component starts disabled, and only
	/// BeginMelee turns it on.
	/// </summary>
	public override void Awake()
	{
		this.m_Player = base.GetComponent<Player>();
		base.Awake();
		base.enabled = false;
	}
	/// <summary>
	/// Sets Time.timeScale from the melee's overall scale, slow motion and the freeze. It then
	/// drives every clip directly from m_fAnimTimer, and once the outcome clip has played out it
	/// starts the next sequence or ends the melee.
	/// </summary>
	public override void Update()
	{
		if (Game.GetInstance().IsPaused())
		{
			return;
		}
		if (this.MeleeTutorialPause)
		{
			return;
		}
		base.Update();
		float num = 1f;
		if (this.m_MeleeEnemy != null && this.m_MeleeDef != null)
		{
			num = this.m_MeleeDef.m_OverallTimeScale;
		}
		// The slow-motion timer counts down in real time at 0.7 times the melee scale, so at scale
		// 1 it lasts about 1.43 s. The blend runs from 1 to 0 while the timer falls from 1 to 0.9,
		// stays at 0 (time scale 0.05) down to 0.5, then rises back to 1. For example, a timer of
		// 0.95 gives a blend of 0.5, and 0.25 also gives 0.5.
		if (this.m_fSlowMotionTimer > 0f)
		{
			float num2 = 0.1f;
			float num3 = 0.5f;
			float num4 = 0f;
			this.m_fSlowMotionTimer -= RealTime.deltaTime * 0.7f * num;
			if (this.m_fSlowMotionTimer > 1f - num2)
			{
				num4 = (this.m_fSlowMotionTimer - (1f - num2)) / num2;
			}
			if (this.m_fSlowMotionTimer > 0f && this.m_fSlowMotionTimer < num3)
			{
				num4 = 1f - this.m_fSlowMotionTimer / num3;
			}
			// Once the timer runs out the end sound plays a single time, because the timer is no
			// longer above zero on the next frame.
			if (this.m_fSlowMotionTimer <= 0f)
			{
				num4 = 1f;
				if (this.m_MeleeAudioSrc != null)
				{
					this.m_MeleeAudioSrc.Stop();
				}
				this.m_MeleeAudioSrc = PTAudio.GetInstance().Play("Player_MeleeSlowEnd", Vector3.zero, 1f, false, base.transform, true);
			}
			// The zoom follows a sine over the timer and peaks at 1.7 when the timer reaches 0.5.
			float num5 = Mathf.Sin(this.m_fSlowMotionTimer * 3.14159274f) * 0.7f;
			Game.GetInstance().GetCameraManager().ZoomInOn(new Vector2((float)(UnityEngine.Screen.width / 2), (float)(UnityEngine.Screen.height / 2)), 1f + num5, true);
			Time.timeScale = Mathf.SmoothStep(0.05f, num, num4);
		}
		else
		{
			// After the melee ends, and with no slow motion running, Update stops here and leaves
			// Time.timeScale alone.
			if (this.m_bMeleeOver)
			{
				return;
			}
			Time.timeScale = num;
		}
		if (this.m_eAnimMode == ECharacterAnimMode.Legacy_Melee)
		{
			// The timer moves with scaled time, so slow motion and the freeze also slow the
			// animations and the tap window.
			this.m_fAnimTimer += Time.deltaTime;
			// The freeze starts at num6 and reaches zero time scale at num7. With the crit zone
			// on, ActionTime 2, input 0.2 and crit 0.1, num6 is 1.7 and num7 is 1.8, the exact
			// target. At 1.75 the time scale is 0.25 times the melee scale. At zero time scale
			// Time.deltaTime is 0, so the timer holds until OnTap clears the flag.
			if (this.m_bFreezeUntilAction)
			{
				float num6 = 0f;
				if (!this.m_bFreezeInCritZone)
				{
					num6 = this.m_CurrentSequence.ActionTime - (this.m_fActionWindowInputTime + this.m_fActionWindowInputTime);
				}
				else
				{
					num6 = this.m_CurrentSequence.ActionTime - (this.m_fActionWindowInputTime + this.m_fActionWindowInputCritTime);
				}
				if (this.m_fAnimTimer >= num6)
				{
					float num7 = 0f;
					if (!this.m_bFreezeInCritZone)
					{
						num7 = this.m_CurrentSequence.ActionTime - (this.m_fActionWindowInputTime + this.m_fActionWindowInputTime * 0.7f);
					}
					else
					{
						num7 = this.m_CurrentSequence.ActionTime - this.m_fActionWindowInputTime;
					}
					float t = PTMath.UnLerp(num6, num7, this.m_fAnimTimer);
					float num8 = Mathf.Lerp(1f, 0f, t);
					Time.timeScale = num8 * num8 * num;
				}
			}
			this.ProcessPlayerActions();
			this.UpdateEventTracking(this.m_fAnimTimer);
			// The fade to the outcome track starts only after the input window closes, not at the
			// moment of the tap. At 8 per second it takes 0.125 s.
			if (this.m_bPlayerActionsOver && (this.m_eActionState == MeleePlayer.EMeleeActionState.Failure || this.m_eActionState == MeleePlayer.EMeleeActionState.Success))
			{
				this.m_fTrackLerp = Mathf.Clamp(this.m_fTrackLerp + Time.deltaTime * 8f, 0f, 1f);
			}
			bool flag = false;
			// Gives the default and outcome tracks complementary weights. Every other track gets
			// weight 0 and is disabled.
			for (int i = 0; i < 4; i++)
			{
				float num9 = 0f;
				if (this.m_eOutcomeTrack == this.m_eDefaultTrack)
				{
					if (this.m_eDefaultTrack == (EMeleeTrack)i)
					{
						num9 = 1f;
					}
				}
				else
				{
					if (this.m_eDefaultTrack == (EMeleeTrack)i)
					{
						num9 = 1f - this.m_fTrackLerp;
					}
					if (this.m_eOutcomeTrack == (EMeleeTrack)i)
					{
						num9 = this.m_fTrackLerp;
					}
				}
				if (this.m_PlayerAnims[i] != null)
				{
					this.m_PlayerAnims[i].weight = num9;
					this.m_PlayerAnims[i].enabled = (num9 > 0f);
					// Speed is 0 and time is set by hand, so every clip follows m_fAnimTimer
					// exactly.
					this.m_PlayerAnims[i].time = this.m_fAnimTimer;
					this.m_PlayerAnims[i].speed = 0f;
					this.m_PlayerAnims[i].blendMode = AnimationBlendMode.Blend;
					if (this.m_eOutcomeTrack == (EMeleeTrack)i)
					{
						// Becomes true once the outcome track's player clip has played to its end.
						flag = (this.m_fAnimTimer >= this.m_PlayerAnims[i].clip.length);
					}
				}
				if (this.m_PowerFistAnims[i] != null)
				{
					this.m_PowerFistAnims[i].weight = num9;
					this.m_PowerFistAnims[i].enabled = (num9 > 0f);
					this.m_PowerFistAnims[i].time = this.m_fAnimTimer;
					this.m_PowerFistAnims[i].speed = 0f;
					this.m_PowerFistAnims[i].blendMode = AnimationBlendMode.Blend;
				}
				if (this.m_EnemyAnims[i] != null)
				{
					this.m_EnemyAnims[i].weight = num9;
					this.m_EnemyAnims[i].enabled = (num9 > 0f);
					this.m_EnemyAnims[i].time = this.m_fAnimTimer;
					this.m_EnemyAnims[i].speed = 0f;
					this.m_EnemyAnims[i].blendMode = AnimationBlendMode.Blend;
				}
				if (this.m_CameraAnims[i] != null)
				{
					this.m_CameraAnims[i].weight = num9;
					this.m_CameraAnims[i].enabled = (num9 > 0f);
					this.m_CameraAnims[i].time = this.m_fAnimTimer;
					this.m_CameraAnims[i].speed = 0f;
					this.m_CameraAnims[i].blendMode = AnimationBlendMode.Blend;
				}
				this.m_PlayerAnimation.Sample();
				this.m_EnemyAnimation.Sample();
				this.m_CameraAnimation.Sample();
				if (this.m_PowerFistAnimation != null)
				{
					this.m_PowerFistAnimation.Sample();
				}
			}
			if (flag)
			{
				// Makes sure damage is applied even when the Impact event never fired before the
				// clip ended.
				if (!this.m_bImpactProcessed)
				{
					this.ProcessImpact();
				}
				// A continue outcome moves on to the enemy's next sequence. Jousting melees always
				// end after one exchange.
				if ((this.m_eOutcomeTrack == EMeleeTrack.Miss_Continue || this.m_eOutcomeTrack == EMeleeTrack.Hit_Continue) && !this.m_isJoustingMelee)
				{
					this.m_iSequenceCount++;
					MeleeSequence currentSequence = this.m_CurrentSequence;
					this.m_CurrentSequence = this.m_MeleeEnemy.SelectNextSequence();
					// Passes whether the enemy picked the same sequence again, so that a repeat
					// gets a different camera.
					this.SelectCameraIndex(false, currentSequence == this.m_CurrentSequence);
					this.m_eActionState = MeleePlayer.EMeleeActionState.Waiting;
					this.m_bCriticalHit = false;
					this.m_Player.GetCameraAnimator().ResetAnimations();
					this.FlushAnimations();
					this.m_MeleeEnemy.FlushAnimations();
					// Must be set before InitSequence, because InitAnims copies this value into
					// the timer.
					this.m_fAnimStartTime = UnityEngine.Random.Range(this.m_fMinAnimSkip, this.m_fMaxAnimSkip) * this.m_CurrentSequence.MaxAnimStartTime;
					this.InitSequence();
					// The window sizes are shown as fractions of the display time. For example,
					// 0.2 / 1.0 gives an input window of 0.2.
					Game.GetInstance().GetHUD().InitMeleeTimingIndicator(this.m_bEnemyFirstStrike, this.m_fActionWindowInputTime / this.m_fActionWindowDisplayTimeBefore, this.m_fActionWindowInputCritTime / this.m_fActionWindowDisplayTimeBefore);
				}
				else
				{
					// The melee ends on a kill, a player death, or any outcome in a jousting
					// melee.
					this.m_bMeleeOver = true;
					Time.timeScale = 1f;
					// On success the enemy's attackable ends its melee. In a jousting melee where
					// the enemy is still alive, both characters leave melee and are moved to their
					// hips.
					if (this.m_eActionState == MeleePlayer.EMeleeActionState.Success)
					{
						if (this.m_isJoustingMelee && !this.m_EnemyAttackable.IsDead())
						{
							this.m_MeleeEnemy.SwitchFromMelee(false);
							this.MovePlayerAndEnemyRootToHipsPosition();
						}
						this.SwitchFromMelee(false);
						this.m_Player.EndMelee();
						(this.m_EnemyAttackable as AttackableLargeEnemy).EndMelee();
						float storedVolume = PTMusic.GetInstance().GetStoredVolume();
						PTMusic.GetInstance().IncreaseVolume(storedVolume, 1f);
						GameData.GetInstance().GetQuestSystem().HandleQuestEvent(EQuestEvent.Kill, QuestTypeKill.EType.Melee, null);
						if (this.m_EnemyAttackable.IsDead() && GameData.GetInstance().IsMultiplayerActive())
						{
							this.m_Animator.SetTrigger("Multiplayer_Pose1");
							if (this.m_Player.HasPowerFist())
							{
								this.m_Player.m_MeleeWeapon.GetPowerFistAnimatorComponent().SetTrigger("Multiplayer_Pose1");
							}
						}
					}
					else
					{
						this.m_Player.EndMelee();
						if (this.m_isJoustingMelee && !this.m_Player.IsDead())
						{
							this.SwitchFromMelee(false);
							this.MovePlayerAndEnemyRootToHipsPosition();
						}
						this.m_MeleeEnemy.SwitchFromMelee(true);
						(this.m_EnemyAttackable as AttackableLargeEnemy).EndMelee();
					}
					// Cleared before OnMeleeEnded, so handlers see no opponent.
					this.m_EnemyAttackable = null;
					if (this.OnMeleeEnded != null)
					{
						this.OnMeleeEnded();
					}
				}
			}
		}
	}
	/// <summary>
	/// Moves each character's root to its hips' x and z, keeps the root's height, then sets the
	/// hips' local z to zero. The end of a jousting melee calls this after the characters leave
	/// melee.
	/// </summary>
	private void MovePlayerAndEnemyRootToHipsPosition()
	{
		Transform hipsTransform = this.m_Player.GetHipsTransform();
		if (null != hipsTransform)
		{
			Vector3 position = hipsTransform.position;
			base.transform.position = new Vector3(position.x, base.transform.position.y, position.z);
			hipsTransform.localPosition = new Vector3(hipsTransform.localPosition.x, hipsTransform.localPosition.y, 0f);
		}
		Transform hipsTransform2 = this.m_MeleeEnemy.GetHipsTransform();
		if (null != hipsTransform2)
		{
			Vector3 position2 = hipsTransform2.position;
			this.m_MeleeEnemy.transform.position = new Vector3(position2.x, this.m_MeleeEnemy.transform.position.y, position2.z);
			hipsTransform2.localPosition = new Vector3(hipsTransform2.localPosition.x, hipsTransform2.localPosition.y, 0f);
		}
	}
	/// <summary>
	/// Clamps the difficulty to 0..2 and blends within the 0..1 or 1..2 segment of the tables. For
	/// example, at 1.5 (t = 0.5) display is 0.875, hit window 0.07, crit window 0.02, min skip
	/// 0.3125 and max skip 0.825. m_MeleeDef must already be set.
	/// </summary>
	private void SetDifficulty(float fDifficulty)
	{
		fDifficulty = Mathf.Clamp(fDifficulty, 0f, 2f);
		int num = 0;
		int num2 = 1;
		float t = fDifficulty;
		if (fDifficulty > 1f)
		{
			num = 1;
			num2 = 2;
			t = fDifficulty - 1f;
		}
		this.m_fActionWindowDisplayTimeBefore = Mathf.Lerp(this.m_afDisplayTimeBefore[num], this.m_afDisplayTimeBefore[num2], t);
		if (this.m_powerFistActive)
		{
			this.m_fActionWindowInputTime = Mathf.Lerp(this.m_afFistWindowDuration[num], this.m_afFistWindowDuration[num2], t);
			this.m_fActionWindowInputCritTime = Mathf.Lerp(this.m_afFistWindowDuration[num], this.m_afFistWindowDuration[num2], t);
		}
		else
		{
			this.m_fActionWindowInputTime = Mathf.Lerp(this.m_afHitWindowDuration[num], this.m_afHitWindowDuration[num2], t);
			this.m_fActionWindowInputCritTime = Mathf.Lerp(this.m_afCritWindowDuration[num], this.m_afCritWindowDuration[num2], t);
		}
		this.m_fMinAnimSkip = Mathf.Lerp(this.m_afMinSkip[num], this.m_afMinSkip[num2], t);
		this.m_fMaxAnimSkip = Mathf.Lerp(this.m_afMaxSkip[num], this.m_afMaxSkip[num2], t);
		// Keeps max at least as large as min before the two are passed to Random.Range.
		this.m_fMaxAnimSkip = Mathf.Max(this.m_fMinAnimSkip, this.m_fMaxAnimSkip);
		this.m_fPlayerChargeDamageMultiplier = this.m_MeleeDef.m_ChargeDamageMultiplier;
		this.m_aPlayerDamageMultipliers = this.m_MeleeDef.m_PlayerDamageMultipliers;
		this.m_aEnemyDamageMultipliers = this.m_MeleeDef.m_EnemyDamageMultipliers;
		this.m_bFreezeUntilAction = this.m_MeleeDef.m_PauseForFirstAction;
		this.m_bFreezeInCritZone = this.m_MeleeDef.m_PauseInCritZone;
	}
	/// <summary>
	/// The target time is ActionTime minus the input window. The indicator runs from display time
	/// before the target to input time after it. With ActionTime 2.0, input 0.2 and display 1.0,
	/// the target is 1.8 and the state is Active from 0.8 to 2.0, while the indicator value falls
	/// from 1 to -0.2.
	/// </summary>
	public void ProcessPlayerActions()
	{
		float num = this.m_CurrentSequence.ActionTime - this.m_fActionWindowInputTime;
		if (this.m_eActionState != MeleePlayer.EMeleeActionState.Failure && this.m_eActionState != MeleePlayer.EMeleeActionState.Success)
		{
			// Replaces any tutorial already shown, then points the new one at the current
			// opponent.
			if (this.m_tapMissCount >= k_missCountBeforeShowingMeleeInteractionTutorial)
			{
				if (null != this.m_meleeInteractionTutorial)
				{
					this.m_meleeInteractionTutorial.GetComponent<PTTutorial>().OnAbort();
					UnityEngine.Object.DestroyImmediate(this.m_meleeInteractionTutorial);
				}
				this.m_meleeInteractionTutorial = UnityEngine.Object.Instantiate<GameObject>(this.m_meleeInteractionTutorialPrefab);
				this.AssignMeleeUnitIDToMeleeTutorial(this.m_meleeInteractionTutorial, this.m_EnemyAttackable);
				this.m_meleeInteractionTutorial.GetComponent<PTTutorial>().Show();
				this.m_tapMissCount = 0;
			}
			if (this.m_fAnimTimer > num - this.m_fActionWindowDisplayTimeBefore && this.m_fAnimTimer <= num + this.m_fActionWindowInputTime)
			{
				this.m_eActionState = MeleePlayer.EMeleeActionState.Active;
				this.m_fActionTimeOffset = num - this.m_fAnimTimer;
				float num2 = num - this.m_fAnimTimer;
				num2 /= this.m_fActionWindowDisplayTimeBefore;
				float value = num2;
				Game.GetInstance().GetHUD().UpdateMeleeTimingIndicator(value);
			}
			// If the window passes with no tap, the result is graded Late and the exchange counts
			// as a failure.
			if (this.m_fAnimTimer > num + this.m_fActionWindowInputTime)
			{
				float value2 = -this.m_fActionWindowInputTime / this.m_fActionWindowDisplayTimeBefore;
				Game.GetInstance().GetHUD().UpdateMeleeTimingIndicator(value2);
				Game.GetInstance().GetHUD().SetMeleeTimingIndicatorResult(EMeleeOutcomeType.Late);
				this.SetActionState(MeleePlayer.EMeleeActionState.Failure);
			}
			if (!this.m_isShowingMeleeBar && this.OnStartShowingMeleeBar != null)
			{
				this.OnStartShowingMeleeBar();
			}
			this.m_isShowingMeleeBar = true;
		}
		else
		{
			this.m_isShowingMeleeBar = false;
		}
		// Based only on time, so this turns true when the window closes even if the player tapped
		// earlier.
		this.m_bPlayerActionsOver = (this.m_fAnimTimer > num + this.m_fActionWindowInputTime);
	}
	/// <summary>
	/// Grades a tap while the state is Active, and only when the enemy does not have the first
	/// strike. A tap inside the crit window is always critical. A tap inside the hit window
	/// succeeds, except while the freeze is on with the crit zone set, when only crit taps count.
	/// An early tap is ignored while the freeze is on.
	/// </summary>
	public void OnTap()
	{
		if (this.m_eActionState == MeleePlayer.EMeleeActionState.Active && !this.m_bEnemyFirstStrike)
		{
			if (this.m_fActionTimeOffset >= -this.m_fActionWindowInputCritTime && this.m_fActionTimeOffset <= this.m_fActionWindowInputCritTime)
			{
				Game.GetInstance().GetHUD().SetMeleeTimingIndicatorResult(EMeleeOutcomeType.Critical);
				this.m_bCriticalHit = true;
				this.m_bFreezeUntilAction = false;
				this.SetActionState(MeleePlayer.EMeleeActionState.Success);
			}
			else if (this.m_fActionTimeOffset >= -this.m_fActionWindowInputTime && this.m_fActionTimeOffset <= this.m_fActionWindowInputTime)
			{
				if (!this.m_bFreezeUntilAction)
				{
					Game.GetInstance().GetHUD().SetMeleeTimingIndicatorResult(EMeleeOutcomeType.Hit);
					this.m_bCriticalHit = false;
					this.SetActionState(MeleePlayer.EMeleeActionState.Success);
				}
				else if (this.m_bFreezeUntilAction && !this.m_bFreezeInCritZone)
				{
					Game.GetInstance().GetHUD().SetMeleeTimingIndicatorResult(EMeleeOutcomeType.Hit);
					this.m_bCriticalHit = false;
					this.m_bFreezeUntilAction = false;
					this.SetActionState(MeleePlayer.EMeleeActionState.Success);
				}
			}
			else if (!this.m_bFreezeUntilAction)
			{
				// Early taps are measured as the offset divided by (ActionTime minus twice the
				// input window) and compared against the CoreValues thresholds. A tap in the first
				// band is ignored, and later bands fail with a graded early result.
				float num = this.m_CurrentSequence.ActionTime - this.m_fActionWindowInputTime * 2f;
				float num2 = this.m_fActionTimeOffset / num;
				num2 = Mathf.Min(num2, CoreValues.Get().MeleeSequenceFailVals[0]);
				EMeleeOutcomeType value = EMeleeOutcomeType.ExtremelyEarly;
				if (num2 <= CoreValues.Get().MeleeSequenceFailVals[0] && num2 > CoreValues.Get().MeleeSequenceFailVals[1])
				{
					return;
				}
				if (num2 <= CoreValues.Get().MeleeSequenceFailVals[1] && num2 > CoreValues.Get().MeleeSequenceFailVals[2])
				{
					value = EMeleeOutcomeType.ExtremelyEarly;
				}
				else if (num2 <= CoreValues.Get().MeleeSequenceFailVals[2] && num2 > CoreValues.Get().MeleeSequenceFailVals[3])
				{
					value = EMeleeOutcomeType.Early;
				}
				else
				{
					value = EMeleeOutcomeType.SlightlyEarly;
				}
				Game.GetInstance().GetHUD().SetMeleeTimingIndicatorResult(value);
				this.SetActionState(MeleePlayer.EMeleeActionState.Failure);
			}
		}
		if (this.OnTapDuringMelee != null)
		{
			this.OnTapDuringMelee();
		}
	}
	/// <summary>
	/// Only the first Success or Failure in a sequence takes effect. Damage and kill are decided at
	/// once, and the outcome track is chosen from them.
	/// </summary>
	public void SetActionState(MeleePlayer.EMeleeActionState eState)
	{
		if (this.m_eActionState != MeleePlayer.EMeleeActionState.Success && this.m_eActionState != MeleePlayer.EMeleeActionState.Failure)
		{
			this.m_eActionState = eState;
			bool flag = this.CalculateDamageAndCheckForKill(eState);
			if (eState == MeleePlayer.EMeleeActionState.Success)
			{
				if (flag)
				{
					this.m_eOutcomeTrack = EMeleeTrack.Hit_Kill;
				}
				else
				{
					this.m_eOutcomeTrack = EMeleeTrack.Hit_Continue;
				}
				// Restarts event tracking on the new track from ActionTime. Any Impact event at or
				// before that time is processed at once.
				this.StartEventTracking(this.m_eOutcomeTrack, this.m_CurrentSequence.ActionTime);
				if (this.m_eOutcomeTrack == EMeleeTrack.Hit_Continue)
				{
					this.m_tapMissCount = 0;
					if (this.OnMeleeHitSuccess != null)
					{
						this.OnMeleeHitSuccess();
					}
				}
				if (this.m_eOutcomeTrack == EMeleeTrack.Hit_Kill && this.OnMeleeKill != null)
				{
					this.OnMeleeKill();
				}
			}
			if (eState == MeleePlayer.EMeleeActionState.Failure)
			{
				if (flag)
				{
					this.m_eOutcomeTrack = EMeleeTrack.Miss_Die;
				}
				else
				{
					this.m_eOutcomeTrack = EMeleeTrack.Miss_Continue;
				}
				this.StartEventTracking(this.m_eOutcomeTrack, this.m_CurrentSequence.ActionTime);
				if (this.m_eOutcomeTrack == EMeleeTrack.Miss_Continue)
				{
					this.OnHitMissed();
				}
			}
		}
	}
	/// <summary>
	/// Raises the missed-hit event. Misses count toward the tutorial only while the configured
	/// level is still locked.
	/// </summary>
	private void OnHitMissed()
	{
		if (this.OnMeleeHitMissed != null)
		{
			this.OnMeleeHitMissed();
		}
		bool flag = false;
		bool levelUnlocked = GameDataUnlocking.GetLevelUnlocked(CoreValues.Get().Tutorials.DynamicMeleeSpawnLevelCap, ref flag);
		if (!levelUnlocked)
		{
			this.m_tapMissCount++;
		}
	}
	private void AssignMeleeUnitIDToMeleeTutorial(GameObject m_meleeInteractionTutorial, AttackableObject ao)
	{
		BaseTutorial_FindAttackableObject componentInChildren = m_meleeInteractionTutorial.transform.GetComponentInChildren<BaseTutorial_FindAttackableObject>();
		componentInChildren.SetAttackableObject(ao);
	}
	/// <summary>
	/// Starting the timer at 1 begins the slow-motion curve in Update. The start sound is kept so
	/// that the end sound can stop it.
	/// </summary>
	private void BeginSlowMotion()
	{
		this.m_MeleeAudioSrc = PTAudio.GetInstance().Play("Player_MeleeSlowStart", Vector3.zero, 1f, false, base.transform, true);
		this.m_fSlowMotionTimer = 1f;
	}
	/// <summary>
	/// On success, the enemy's damage is the base damage times the multiplier for this attack
	/// count, times the charge multiplier on the first exchange, times 1 plus crit damage on a
	/// crit. For example, 100 × 1 × 2 × 1.5 = 300. On failure, the player's damage is the enemy's
	/// damage, scaled in easy mode, times its multiplier. The return value says whether that damage
	/// would bring HP to zero or below.
	/// </summary>
	public bool CalculateDamageAndCheckForKill(MeleePlayer.EMeleeActionState eState)
	{
		bool flag = false;
		if (eState == MeleePlayer.EMeleeActionState.Success)
		{
			this.m_fEnemyDamageToApply = this.GetPlayerAttackDamage(this.m_Player.GetLevel());
			float num = this.m_aPlayerDamageMultipliers[Mathf.Clamp(this.m_iSuccessfulPlayerAttacks, 0, this.m_aPlayerDamageMultipliers.Length - 1)];
			this.m_fEnemyDamageToApply *= num;
			if (this.m_iSequenceCount == 0)
			{
				this.m_fEnemyDamageToApply *= this.m_fPlayerChargeDamageMultiplier;
			}
			if (this.m_bCriticalHit)
			{
				GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
				PlayerStats stats = playerData.GetStats();
				float num2 = 1f + stats.m_fCritDamage;
				this.m_fEnemyDamageToApply *= num2;
			}
			flag = (this.m_EnemyAttackable.GetHP() - this.m_fEnemyDamageToApply <= 0f);
			// The counter rises with every decided attack, so the next attack uses the next
			// multiplier.
			this.m_iSuccessfulPlayerAttacks++;
			if (flag)
			{
				Haptics.Instance.TriggerNotification(Haptics.NotificationTypes.Success);
			}
			else
			{
				Haptics.Instance.TriggerImpact(Haptics.ImpactTypes.Medium);
			}
		}
		else
		{
			float num3 = this.m_MeleeEnemy.GetAttackDamage(this.m_EnemyAttackable.GetLevel());
			if (Game.GetInstance().IsInMultiplayerEasyMode())
			{
				num3 *= Game.GetInstance().GetMultiplayerEasyModeDamageScale();
			}
			this.m_fPlayerDamageToApply = num3;
			float num4 = this.m_aEnemyDamageMultipliers[Mathf.Clamp(this.m_iSuccessfulEnemyAttacks, 0, this.m_aEnemyDamageMultipliers.Length - 1)];
			this.m_fPlayerDamageToApply *= num4;
			flag = (this.m_Player.GetHP() - this.m_fPlayerDamageToApply <= 0f);
			this.m_iSuccessfulEnemyAttacks++;
			if (flag)
			{
				Haptics.Instance.TriggerNotification(Haptics.NotificationTypes.Warning);
			}
			else
			{
				Haptics.Instance.TriggerImpact(Haptics.ImpactTypes.Medium);
			}
		}
		return flag;
	}
	/// <summary>
	/// Runs at most once per sequence and does nothing while Waiting. It applies both pending
	/// damages, of which only one is normally nonzero, sets them back to zero and records score. A
	/// critical hit then starts slow motion.
	/// </summary>
	public void ProcessImpact()
	{
		if (this.m_bImpactProcessed)
		{
			return;
		}
		if (this.m_eActionState == MeleePlayer.EMeleeActionState.Waiting)
		{
			return;
		}
		this.m_bImpactProcessed = true;
		if (this.m_fPlayerDamageToApply > 0f)
		{
			Game.GetInstance().GetHUD().TriggerHitFlash(null);
		}
		this.m_Player.DecrementHPForMelee(this.m_fPlayerDamageToApply, 0f);
		this.m_fPlayerDamageToApply = 0f;
		bool bCritical = this.m_bCriticalHit;
		if (this.m_fEnemyDamageToApply > 0f)
		{
			if (GameFeatures.GetInstance().IsDamageTextEnabled())
			{
				Vector3 position = this.m_EnemyAttackable.GetPosition() + new Vector3(0f, this.m_EnemyAttackable.ApproxHeight * 0.7f, 0f);
				HUDCombatText.Style style = HUDCombatText.Style.Melee;
				Game.GetInstance().GetHUD().SpawnCombatText(position, (int)Mathf.Round(this.m_fEnemyDamageToApply), style, bCritical, null);
			}
			this.m_EnemyAttackable.DecrementHPForMelee(this.m_fEnemyDamageToApply, 0f);
			this.m_fEnemyDamageToApply = 0f;
			if (this.m_EnemyAttackable.GetHP() > 0f)
			{
				ScoreData.GetInstance().ScoreEvent(EScoreEvent.Melee, "MeleeHit");
			}
			else if (bCritical)
			{
				ScoreData.GetInstance().ScoreEvent(EScoreEvent.Execution, this.m_EnemyAttackable.ScoreDefID);
			}
		}
		else
		{
			ScoreData.GetInstance().ScoreEvent(EScoreEvent.DropCombo, "MeleeMiss");
		}
		if (this.m_bCriticalHit)
		{
			this.BeginSlowMotion();
		}
	}
	private float GetPlayerAttackDamage(int iLevel)
	{
		this.AttackDefiniton.GetAttackInfo(this.m_AttackInfo, iLevel);
		return this.m_AttackInfo.Damage;
	}
	public override void LateUpdate()
	{
		base.LateUpdate();
	}
	/// <summary>
	/// Collects the valid cameras 0 to 2 for this space. With none it uses 0 and sets the no-valid
	/// flag, and with one it uses that one. The first time it takes the requested index if valid,
	/// otherwise a random one. A repeated sequence takes a random valid camera other than the
	/// current one. Any other case keeps the current index.
	/// </summary>
	private void SelectCameraIndex(bool firstTime, bool sequenceIsRepeating)
	{
		List<int> list = new List<int>();
		int num = 3;
		for (int i = 0; i < num; i++)
		{
			if (this.m_CurrentSequence.IsCameraValid(i, this.m_bConfinedSpace))
			{
				list.Add(i);
			}
		}
		this.m_noValidCameras = false;
		if (list.Count == 0)
		{
			this.m_iActiveCameraIdx = 0;
			this.m_noValidCameras = true;
		}
		else if (list.Count == 1)
		{
			this.m_iActiveCameraIdx = list[0];
		}
		else if (firstTime)
		{
			if (list.Contains(this.m_iRequestedCameraIdx))
			{
				this.m_iActiveCameraIdx = this.m_iRequestedCameraIdx;
			}
			else
			{
				int index = UnityEngine.Random.Range(0, list.Count);
				this.m_iActiveCameraIdx = list[index];
			}
		}
		else if (sequenceIsRepeating)
		{
			if (list.Contains(this.m_iActiveCameraIdx))
			{
				list.Remove(this.m_iActiveCameraIdx);
			}
			int index2 = UnityEngine.Random.Range(0, list.Count);
			this.m_iActiveCameraIdx = list[index2];
		}
	}
	/// <summary>
	/// Order matters here. CalculateOrigins sets the start time and SelectCameraIndex sets the
	/// camera before InitSequence uses both, and m_MeleeDef is set before SetDifficulty reads it.
	/// The single Update call poses everything before the component is enabled, and the state is
	/// then forced back to Waiting.
	/// </summary>
	public void BeginMelee(AttackableObject meleeAttackable, MeleeEnemy meleeEnemy, bool bEnemyForcesMelee = false, bool isJoustingMelee = false)
	{
		this.m_MeleeEnemy = meleeEnemy;
		this.m_MeleeDef = meleeEnemy.GetMeleeDef();
		this.m_EnemyAttackable = meleeAttackable;
		this.m_isJoustingMelee = isJoustingMelee;
		this.m_MeleeEnemy.SetupIntroSequence(isJoustingMelee);
		this.m_CurrentSequence = this.m_MeleeEnemy.CurrentSequence;
		this.CalculateOrigins();
		this.m_iRequestedCameraIdx = meleeEnemy.GetRequestedCameraIdx();
		this.m_bConfinedSpace = meleeEnemy.GetConfinedSpace();
		this.SelectCameraIndex(true, false);
		this.InitMelee();
		this.InitSequence();
		this.m_bMeleeOver = false;
		this.m_iSequenceCount = 0;
		this.m_tapMissCount = 0;
		this.m_iSuccessfulPlayerAttacks = 0;
		this.m_iSuccessfulEnemyAttacks = 0;
		this.m_fEnemyDamageToApply = 0f;
		this.m_fPlayerDamageToApply = 0f;
		this.m_bCriticalHit = false;
		this.m_bEnemyFirstStrike = bEnemyForcesMelee;
		PlayerStats stats = GameData.GetInstance().GetPlayerData().GetStats();
		float num = stats.m_fMeleeDamage;
		GameDataLevelling levellingData = GameData.GetInstance().GetLevellingData();
		float num2 = levellingData.GetPlayerScalingData(this.m_EnemyAttackable.GetLevel(), false).fBaseDamageScale;
		num2 *= this.m_MeleeDef.m_WeaponDamageThreshold;
		// The ratio compares player melee damage with the enemy threshold. Below 1 the difficulty
		// rises toward 2: a ratio of 0.5 with hardest 0.25 gives 1.667. At 1 or above it falls
		// toward 0: a ratio of 2 with easiest 3 gives 0.5. InverseLerp clamps, so the result stays
		// in 0..2.
		float num3 = num / num2;
		if (num3 < 1f)
		{
			float num4 = this.m_MeleeDef.m_WeaponDamageScaleHardest;
			float value = 1f;
			this.m_fCurrentDifficulty = 1f + Mathf.InverseLerp(value, num4, num3);
		}
		else
		{
			float value2 = 1f;
			float num5 = this.m_MeleeDef.m_WeaponDamageScaleEasiest;
			this.m_fCurrentDifficulty = 1f - Mathf.InverseLerp(value2, num5, num3);
		}
		this.m_powerFistActive = this.m_Player.HasPowerFist();
		this.SetDifficulty(this.m_fCurrentDifficulty);
		Game.GetInstance().GetHUD().InitMeleeTimingIndicator(this.m_bEnemyFirstStrike, this.m_fActionWindowInputTime / this.m_fActionWindowDisplayTimeBefore, this.m_fActionWindowInputCritTime / this.m_fActionWindowDisplayTimeBefore);
		this.Update();
		this.m_eActionState = MeleePlayer.EMeleeActionState.Waiting;
		base.enabled = true;
		ScoreData.GetInstance().ScoreEvent(EScoreEvent.Melee, "MeleeInit");
		float storedVolume = PTMusic.GetInstance().GetStoredVolume();
		PTMusic.GetInstance().DecreaseVolume(storedVolume * 0.5f, 1f);
		PTAudio.GetInstance().Play("Player_MeleeInit", base.transform.position, false);
		Game.GetInstance().GetHUD().TriggerMeleeWeaponsDisabledText();
	}
	/// <summary>
	/// Places the centre on the player-to-enemy line, at the share of the charge distances plus
	/// half the idle gap. With player charge 2, gap 1 and enemy charge 3, the centre is 2.5/6 =
	/// 0.417 of the way. Each side stands half the gap from the centre, facing the other, at the
	/// player's height. The start time comes from the actual distance.
	/// </summary>
	private void CalculateOrigins()
	{
		Vector3 position = this.m_Player.transform.position;
		Vector3 position2 = this.m_MeleeEnemy.transform.position;
		position2.y = position.y;
		float idleSeparation = this.m_CurrentSequence.IdleSeparation;
		float num = (this.m_CurrentSequence.PlayerChargeDistance + idleSeparation * 0.5f) / (this.m_CurrentSequence.PlayerChargeDistance + idleSeparation + this.m_CurrentSequence.EnemyChargeDistance);
		Vector3 a = position2 - position;
		float magnitude = a.magnitude;
		this.m_vWorldCentrePoint = position + num * a;
		Vector3 vector = a.normalized;
		Quaternion meleeRotation = Quaternion.LookRotation(vector);
		Quaternion meleeRotation2 = Quaternion.LookRotation(-vector);
		this.SetMeleeOrigin(this.m_vWorldCentrePoint - vector * (idleSeparation * 0.5f), meleeRotation);
		this.m_MeleeEnemy.SetMeleeOrigin(this.m_vWorldCentrePoint + vector * (idleSeparation * 0.5f), meleeRotation2);
		this.m_fAnimStartTime = this.m_CurrentSequence.SeparationDistanceToStartTime.Evaluate(magnitude);
	}
	private void InitMelee()
	{
		this.SwitchToMelee();
		this.m_MeleeEnemy.SwitchToMelee();
		this.m_Player.GetCameraAnimator().ResetAnimations();
	}
	/// <summary>
	/// Copies the pending start time into the timer and zeroes it. Clips are added under the track
	/// type's name, so later sequences replace them. A missing camera clip falls back to camera 0.
	/// </summary>
	private void InitAnims()
	{
		this.m_fAnimTimer = this.m_fAnimStartTime;
		this.m_fAnimStartTime = 0f;
		this.m_fTrackLerp = 0f;
		this.m_PlayerAnimation = this.GetAnimation();
		this.m_EnemyAnimation = this.m_MeleeEnemy.GetAnimation();
		this.m_CameraAnimation = this.m_Player.GetCameraAnimator().GetComponent<Animation>();
		this.m_PowerFistAnimation = this.m_Player.m_MeleeWeapon.GetPowerFistAnimationComponent();
		for (int i = 0; i < 4; i++)
		{
			this.m_PlayerAnims[i] = null;
			this.m_PowerFistAnims[i] = null;
			this.m_EnemyAnims[i] = null;
			this.m_CameraAnims[i] = null;
		}
		for (int j = 0; j < 4; j++)
		{
			MeleeAnimTrack track = this.m_CurrentSequence.Tracks[j];
			string text = track.TrackType.ToString();
			if (track.PlayerAnim != null)
			{
				this.m_PlayerAnimation.AddClip(track.PlayerAnim, text);
				this.m_PlayerAnims[(int)track.TrackType] = this.m_PlayerAnimation[text];
			}
			if (this.m_PowerFistAnimation != null && track.PowerFistAnim != null)
			{
				this.m_PowerFistAnimation.AddClip(track.PowerFistAnim, text);
				this.m_PowerFistAnims[(int)track.TrackType] = this.m_PowerFistAnimation[text];
			}
			if (track.EnemyAnim != null)
			{
				this.m_EnemyAnimation.AddClip(track.EnemyAnim, text);
				this.m_EnemyAnims[(int)track.TrackType] = this.m_EnemyAnimation[text];
			}
			AnimationClip animationClip = track.GetCameraAnimByIndex(this.m_iActiveCameraIdx);
			if (null == animationClip)
			{
				animationClip = track.GetCameraAnimByIndex(0);
			}
			if (null != animationClip)
			{
				this.m_CameraAnimation.AddClip(animationClip, text);
				this.m_CameraAnims[(int)track.TrackType] = this.m_CameraAnimation[text];
			}
			this.m_Player.GetCameraAnimator().SetFoV(this.m_CurrentSequence.GetFoV(this.m_iActiveCameraIdx));
			this.m_Player.GetCameraAnimator().ResetNodeThatShouldntReallyHaveBeenAnimated();
		}
	}
	/// <summary>
	/// Resets the per-sequence flags and the outcome track, and drops the enemy first strike after
	/// the opening exchange. Animations must be built before event tracking reads the timer.
	/// </summary>
	private void InitSequence()
	{
		this.m_bImpactProcessed = false;
		this.m_bPlayerActionsOver = false;
		this.m_eOutcomeTrack = this.m_eDefaultTrack;
		if (this.m_iSequenceCount > 0)
		{
			this.m_bEnemyFirstStrike = false;
		}
		this.m_CurrentSequence = this.m_MeleeEnemy.CurrentSequence;
		this.InitAnims();
		this.StartEventTracking(this.m_eDefaultTrack, this.m_fAnimTimer);
		this.m_MeleeEnemy.ResetParticlesOnCameraCut();
	}
	public AttackableObject GetOpponent()
	{
		return this.m_EnemyAttackable;
	}
	/// <summary>
	/// Marks events at or before the start time as already fired. Their Impact runs ProcessImpact,
	/// which does nothing while the state is Waiting, so at a sequence start such impacts are only
	/// marked.
	/// </summary>
	private void StartEventTracking(EMeleeTrack eTrack, float fStartAnimTime)
	{
		this.m_CurrentEventTrack = this.m_CurrentSequence.GetTrack(eTrack);
		if (this.m_CurrentEventTrack != null)
		{
			this.m_abEventFired = new bool[this.m_CurrentEventTrack.EventList.Count];
			for (int i = 0; i < this.m_abEventFired.Length; i++)
			{
				this.m_abEventFired[i] = (this.m_CurrentEventTrack.EventList[i].Time <= fStartAnimTime);
				if (this.m_abEventFired[i])
				{
					if (this.m_CurrentEventTrack.EventList[i].EventType == EMeleeTrackEvent.Impact)
					{
						this.ProcessImpact();
					}
				}
			}
		}
	}
	/// <summary>
	/// Fires each event once, when the timer passes its time. An Impact reached before the outcome
	/// is decided is marked unfired again, so it fires on the first frame after the decision.
	/// </summary>
	private void UpdateEventTracking(float fAnimTime)
	{
		for (int i = 0; i < this.m_CurrentEventTrack.EventList.Count; i++)
		{
			if (!this.m_abEventFired[i])
			{
				MeleeAnimTrackEvent meleeAnimTrackEvent = this.m_CurrentEventTrack.EventList[i];
				if (fAnimTime >= meleeAnimTrackEvent.Time)
				{
					this.m_abEventFired[i] = true;
					switch (meleeAnimTrackEvent.EventType)
					{
					case EMeleeTrackEvent.Impact:
						if (this.m_eActionState == MeleePlayer.EMeleeActionState.Waiting || this.m_eActionState == MeleePlayer.EMeleeActionState.Active)
						{
							this.m_abEventFired[i] = false;
						}
						else
						{
							this.ProcessImpact();
						}
						break;
					case EMeleeTrackEvent.Audio:
					{
						Transform transform = this.GetTransform(meleeAnimTrackEvent.SoundPos, meleeAnimTrackEvent.CustomSoundPosBoneIndex);
						PTAudio.GetInstance().Play(meleeAnimTrackEvent.SoundID, this.m_vWorldCentrePoint, meleeAnimTrackEvent.Volume, meleeAnimTrackEvent.Looping, transform, false);
						break;
					}
					case EMeleeTrackEvent.StopLoopingAudio:
						PTAudio.GetInstance().StopLoopingSound(meleeAnimTrackEvent.SoundID);
						break;
					case EMeleeTrackEvent.PlayerFX:
					{
						CharacterEffects component = this.m_Player.GetComponent<CharacterEffects>();
						if (component != null)
						{
							component.Spawn(meleeAnimTrackEvent.EffectID);
						}
						break;
					}
					case EMeleeTrackEvent.EnemyFX:
					{
						CharacterEffects component2 = this.m_EnemyAttackable.GetComponent<CharacterEffects>();
						if (component2 != null)
						{
							component2.Spawn(meleeAnimTrackEvent.EffectID);
						}
						break;
					}
					}
				}
			}
		}
	}
	/// <summary>
	/// Returns null for any sound position not listed here. The enemy positions need a MeleeEnemy
	/// component on the opponent.
	/// </summary>
	private Transform GetTransform(EMeleeTrackSoundPos soundPos, int customBoneIndex)
	{
		Transform result = null;
		switch (soundPos)
		{
		case EMeleeTrackSoundPos.PlayerWeapon:
			result = this.GetWeaponTransform();
			break;
		case EMeleeTrackSoundPos.PlayerBody:
			result = this.GetChestTransform();
			break;
		case EMeleeTrackSoundPos.EnemyWeapon:
			result = this.GetOpponent().GetComponent<MeleeEnemy>().GetWeaponTransform();
			break;
		case EMeleeTrackSoundPos.EnemyBody:
			result = this.GetOpponent().GetComponent<MeleeEnemy>().GetChestTransform();
			break;
		case EMeleeTrackSoundPos.EnemyCustom:
			result = this.GetOpponent().GetComponent<MeleeEnemy>().GetCustomTransform(customBoneIndex);
			break;
		}
		return result;
	}
	public Transform GetChestTransform()
	{
		return this.ChestTransform;
	}
	public Transform GetWeaponTransform()
	{
		return this.WeaponTransform;
	}
	/// <summary>
	/// Undoes the melee's overall time scale. For example, a scale of 0.8 gives 1.25, and with no
	/// MeleeDef set the result is 1.
	/// </summary>
	public float InvMeleeTimeScale()
	{
		float result = 1f;
		if (null != this.m_MeleeDef)
		{
			result = 1f / this.m_MeleeDef.m_OverallTimeScale;
		}
		return result;
	}
	/// <summary>
	/// Applies the same hit-window test that OnTap uses, to the last offset recorded by
	/// ProcessPlayerActions.
	/// </summary>
	public bool IsMeleeMarkerInHitWindow()
	{
		bool result = false;
		if (this.m_fActionTimeOffset >= -this.m_fActionWindowInputTime && this.m_fActionTimeOffset <= this.m_fActionWindowInputTime)
		{
			result = true;
		}
		return result;
	}
	public bool IsInNormalMelee()
	{
		return !this.m_bMeleeOver && !this.m_isJoustingMelee;
	}
	/// <summary>
	/// Does something only when the opponent is an AttackableLargeEnemy.
	/// </summary>
	public void ReleaseMeleeEnemyIndicator()
	{
		AttackableLargeEnemy attackableLargeEnemy = this.m_EnemyAttackable as AttackableLargeEnemy;
		if (null != attackableLargeEnemy)
		{
			attackableLargeEnemy.ReleaseMeleeIndicator();
		}
	}
}
