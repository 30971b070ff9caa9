/*
 * Watches each foot's height relative to this object to detect footfalls and lifts, playing step
 * sounds, and stomp particles where performance allows. Volume comes from a curve whose input
 * rises with each footfall and is reset to 1 and ramped back to zero when the player's melee mode
 * changes. While a player exists and an impact attack is set, stomp damage is applied at the
 * advancing foot at a fixed tick rate.
 */
using System.Collections;
using UnityEngine;



public class FootstepAudio : MonoBehaviour
{
	public string m_StepDownSoundID = "Player_StepDown";
	public string m_StepUpSoundID = "Player_StepUp";

	public GameObject[] m_Feet;
	public float m_DownThreshold = 0.15f;
	/// <summary>
	/// The gap between the down and up thresholds keeps a foot that hovers near one height from
	/// retriggering.
	/// </summary>
	public float m_UpThreshold = 0.3f;

	private float m_VolCurveStep = 0.07f;

	FootstepState[] m_State;

	private bool m_bMelee = false;
	
	[SerializeField]
	private AnimationCurve m_VolumeCurve;

	private float m_VolCurrentProgr = 0;

	[SerializeField]
	private ParticleSystem[] m_stompParticles;

	public AttackDef m_FootImpactDamage;
	public FactionType m_footFaction = FactionType.DarkAngel;
	private AttackInfo m_attackInfo = new AttackInfo();
	private int m_iAdvancingFoot = 0;
	private float m_timeBetweenDamageTicks = 0.1f;
	private float m_timeToNextDamageTick = 0.0f;
	private int m_footOwnerLevel = 1;

	void Awake ()
	{
		m_State = new FootstepState[m_Feet.Length];
		for (int i = 0; i < m_State.Length; i++)
		{
			m_State[i] = new FootstepState();
		}
		AttackableObject attackableObj = GetComponent<AttackableObject>();
		if (null != m_FootImpactDamage && null != attackableObj)
		{
			m_footOwnerLevel	= attackableObj.GetLevel();
		}
		m_bMelee = false;
	}
	
	void Update ()
	{
		if (Time.timeScale <= 0)
		{
			return; // no stepping when game is paused, diving into menu screens etc
		}

		Vector3 pos = transform.position;
		for (int i = 0; i < m_State.Length; i++)
		{
			float yPos = m_Feet[i].transform.position.y - pos.y; // doing local "y" rather than "position.y"
			if (m_State[i].m_bUp)
			{
				if (yPos < m_DownThreshold) // went down
				{
					m_State[i].m_bUp = false;
					// The volume curve input grows by 0.07 per footfall until ResetAudioToMax
					// restarts the ramp.
					m_VolCurrentProgr += m_VolCurveStep;

					if ( (int)PerformanceManager.GetPerformanceLevel() > (int)EPerformanceLevel.Low && 
						m_stompParticles.Length > i && null != m_stompParticles[i])
					{
						m_stompParticles[i].Play();
					}

					float vol = m_VolumeCurve.Evaluate(m_VolCurrentProgr);
					PTAudio.GetInstance().Play(m_StepDownSoundID, pos, vol);

					// For foot 0 this marks foot 1 as advancing, and the reverse for foot 1; stomp
					// damage lands at that foot.
					m_iAdvancingFoot = 1 - i;
				}
			}
			else if (yPos > m_UpThreshold) // went up
			{
				m_State[i].m_bUp = true;

				float vol = m_VolumeCurve.Evaluate(m_VolCurrentProgr);
				PTAudio.GetInstance().Play(m_StepUpSoundID, pos, vol);
			}
		}

		Player player = Game.GetInstance() != null  ? Game.GetInstance().GetPlayer() : null;
		if (player != null)
		{
			bool bIsInMelee = Game.GetInstance().GetPlayer().IsInMeleeMode();
			if (bIsInMelee != m_bMelee)
			{
				ResetAudioToMax();
				m_bMelee = bIsInMelee;
			}

			if (null != m_FootImpactDamage)
			{
				m_timeToNextDamageTick -= Time.deltaTime;
				if (m_timeToNextDamageTick < 0.0f)
				{
					ApplyStompDamage(m_Feet[m_iAdvancingFoot].transform.position, m_footOwnerLevel);
					// Overshoot carries into the next tick, but Max keeps a long frame from
					// building a backlog: a deltaTime of 0.25 gives -0.15, which is clamped to 0.
					m_timeToNextDamageTick = Mathf.Max(0.0f, m_timeToNextDamageTick + m_timeBetweenDamageTicks);
				}
			}
		}
	}

	private void ApplyStompDamage(Vector3 footPos, int playerLevel)
	{
		if (null != m_FootImpactDamage)
		{
			m_FootImpactDamage.GetAttackInfo(m_attackInfo, playerLevel);

			m_attackInfo.HitPos = footPos;
			m_attackInfo.HitNormal = Vector3.up;
			m_attackInfo.SourceFaction = m_footFaction;

			AttackableObjectManager.ApplyDamage(m_attackInfo, null);
		}
	}
	
	public void ResetAudioToMax()
	{
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(DecreaseVolProgressToZero(1.0f));
		}
	}
	
	IEnumerator DecreaseVolProgressToZero(float ftime)
	{
		m_VolCurrentProgr = 1.0f;
		// With ftime 1, about 30 steps of roughly 0.033 lower the progress from 1 to 0 over about
		// a second.
		float itt = ftime / 30f;
		
		for (float i = 0.0f; i < 1.0f;  i+= itt)
		{
			m_VolCurrentProgr -= itt;
			yield return new WaitForSeconds(itt);
		}
		m_VolCurrentProgr = 0.0f;
	}
}


class FootstepState
{
	public bool m_bUp;
}
