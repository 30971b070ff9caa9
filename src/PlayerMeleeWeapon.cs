/*
 * Drives a knight's melee weapon. It is either a chainsword with active and inactive models,
 * exhaust smoke and a scrolling blade texture, or a power fist with legacy and Mecanim animation
 * components. SetActive swaps the visible models at once or after a delay that Update counts down,
 * and Update scrolls the blade only while the weapon is active. OnAttach registers the weapon with
 * the player. Outside the front end it instead hands the object to the opponent NPC and disables
 * this component.
 */
using UnityEngine;

public class PlayerMeleeWeapon : MonoBehaviour 
{
	
	public float m_UVScrollRate = 2.0f;
	/// <summary>
	/// Holds the _MainTex_ST value: tiling 1,1 in x,y and offset in z,w. Only w, the vertical
	/// offset, is scrolled.
	/// </summary>
	Vector4 m_vUVScroll = new Vector4(1.0f, 1.0f, 0.0f, 0.0f);

	[Header("Chainsword-specific")]
	public GameObject m_InactiveObject;
	public GameObject m_ActiveObject;				// Visible when deployed
	public ParticleSystem m_ExhaustSmoke;
	public Renderer m_UVScrollingBlade;

	[Header("PowerFist-specific")]
	public Animation m_PowerFistAnimation;
	public Animator m_PowerFistAnimator;

	
	bool m_weaponActive;
	bool m_delayedToggleState;
	float m_delayTimer;

	void Awake()
	{
		// Starts hidden, with the Animator in charge and the legacy Animation component off until
		// requested.
		SetActive(false);
		SwitchToMecanimMode();
	}
	
	void Start()
	{
		if (Game.GetInstance() != null)
		{
			AudioBankSetup audioInstance = GetComponent<AudioBankSetup>();
			if (audioInstance != null) 
			{
				audioInstance.Initialize();
			}
		}
	}
	
	void Update()
	{
		if (m_weaponActive && m_UVScrollingBlade != null)
		{
			m_vUVScroll.w += Time.deltaTime*m_UVScrollRate;
			// Wrapping keeps the offset within 0 to 1; for example, 0.95 plus 0.1 becomes 0.05.
			if (m_vUVScroll.w > 1.0f)
			{
				m_vUVScroll.w -= 1.0f;
			}
			m_UVScrollingBlade.material.SetVector("_MainTex_ST", m_vUVScroll);
		}

		// The countdown uses scaled time, so a paused game holds the pending toggle.
		if (m_delayTimer > 0.0f)
		{
			m_delayTimer -= Time.deltaTime;
			if (m_delayTimer <= 0.0f)
			{
				SetActive(m_delayedToggleState);
			}
		}
	}

	public void SetActive(bool enable, float delay = 0.0f)
	{
		// A new delayed call replaces any pending one, and an immediate call cancels it.
		if (delay > 0.0f)
		{
			m_delayedToggleState = enable;
			m_delayTimer = delay;
		}
		else
		{
			m_delayTimer = 0.0f;
			

			// Casting to bool uses Unity's object existence check, so unassigned or destroyed
			// objects are skipped.
			if ((bool)m_ActiveObject) { m_ActiveObject.SetActive(enable); }
			if ((bool)m_InactiveObject) { m_InactiveObject.SetActive(!enable); }
			
			if ((bool)m_ExhaustSmoke) 
			{
				if (enable)
				{
					// Disable for photomode demo as they don't like smoke
					if (!PhotoModeAR_DemoSequence.IsPlaying())
					{
						m_ExhaustSmoke.gameObject.SetActive(enable);
					}
				}
				else
				{
					m_ExhaustSmoke.gameObject.SetActive(false);
				}
			}
			
			m_weaponActive = enable;
			
		}
	}

	public void OnAttach(WeaponWargearAttachData attachData)
	{
		GameObject knightRoot = attachData.KnightRoot;
		
		// Player chainsword gameobject is deactivated on Player.Awake, as otherwise the sword will appear in the opening FrontEnd shot.
		if (attachData.KnightInstance == KnightInstance.Player)
		{
			Player player = knightRoot.GetComponent<Player>();
			if (player != null)
			{
				player.m_MeleeWeapon = this;
			}
		}
		else if (attachData.KnightInstance == KnightInstance.Opponent && FrontEnd.GetInstance() == null)
		{
			NPCKnight oppKnight = knightRoot.GetComponent<NPCKnight>();
			oppKnight.m_MeleeIndicatorAttach = gameObject;
			// Disabling the component stops Update, so the opponent's copy never scrolls its blade
			// or applies delayed toggles.
			enabled = false;
		}
	}

	public Animation GetPowerFistAnimationComponent()
	{
		return m_PowerFistAnimation;
	}

	public Animator GetPowerFistAnimatorComponent()
	{
		return m_PowerFistAnimator;
	}

	public bool IsPowerFist()
	{
		// A weapon counts as a power fist only when the legacy Animation component is assigned.
		return m_PowerFistAnimation != null;
	}

	public void SwitchToLegacyAnimMode()
	{
		if (m_PowerFistAnimator != null)
		{
			m_PowerFistAnimator.enabled = false;
		}
		if (m_PowerFistAnimation != null)
		{
			m_PowerFistAnimation.enabled = true;
		}
	}

	public void SwitchToMecanimMode()
	{
		if (m_PowerFistAnimator != null)
		{
			m_PowerFistAnimator.enabled = true;
		}
		if (m_PowerFistAnimation != null)
		{
			m_PowerFistAnimation.enabled = false;
		}
	}

}
