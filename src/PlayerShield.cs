/*
 * Runs the player's shield: taps register blocks against NPC attack IDs, spending a charge from a
 * cooldown that recharges each frame, and incoming attacks are matched against those taps. A
 * matched attack has its damage scaled, plays an impact effect and sound, and resets the miss
 * count. Taps expire after 8 seconds. Misses counted by OnFailedToBlockAttack can show a shield
 * tutorial after enough in a row, outside multiplayer and only for low-level players.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Records one tap against an NPC attack ID, with its age and the charges held before the tap spent
/// one.
/// </summary>
public class PlayerShieldBlock
{
	public float m_fAge;

	public int m_iNPCAttackID;

	public int m_iChargesLeft;

	public PlayerShieldBlock(Vector2 vScreenPos, Vector2 vScreenDir)
	{
		m_fAge = 0f;
		m_iNPCAttackID = -1;
	}
}

public class PlayerShield : AttackableObject
{
	public GameObject m_ImpactEffect;

	private bool m_bShieldHitFlashActive;

	private float m_fShieldHitFlash;

	private Color m_OriginalColor;

	private float m_fShieldFade = 1f;

	private float m_fTargetAngle;

	private float m_fCurrentAngle;

	public float m_BlockThresholdAngle = 30f;

	public float m_NiceBlockAngle = 15f;

	private const float m_CooldownTime = 8f;

	private const int m_MaxCharges = 2;

	private PlayerCooldown m_CoolDown = new PlayerCooldown();

	private List<PlayerShieldBlock> m_BlockTaps = new List<PlayerShieldBlock>();

	private int m_iLastBlockedAttackID;

	private const float k_fBlockTapValidTime = 8f;

	private float m_tutorialShieldChargeReloadFactor = 1f;

	[SerializeField]
	private GameObject m_shieldMissTutorialPrefab;

	private GameObject m_shieldMissTutorialInst;

	private int m_shieldBlocksMissed;

	private bool m_showShieldTutorialWhenTooManyMisses = true;

	private void Awake()
	{
		InventoryItem equippedItem = GameData.GetInstance().GetActiveKnightState().GetEquippedItem(ItemSlot.Shield);
		// With no shield equipped the cooldown gets 3 charges and a 9 second reload; an item's
		// reload rate is divided by 1000, so 9000 also gives 9.
		int num = 3;
		float num2 = 9f;
		if (equippedItem != null)
		{
			ItemStats stats = equippedItem.GetStats();
			num = (int)stats.m_fWeaponCapacity;
			num2 = stats.m_fReloadRate / 1000f;
		}
		m_CoolDown.Init(num, num2, 1, 0f, 0f);
		m_CoolDown.m_RechargeAudio = "Player_ShieldReady";
		m_CoolDown.m_Parent = base.transform;
		bool levelUnlocked = false;
		// The miss tutorial is offered only while the cap level is locked and the player's level
		// is at or below the configured maximum.
		m_showShieldTutorialWhenTooManyMisses = !GameDataUnlocking.GetLevelUnlocked(CoreValues.Get().Tutorials.DynamicShieldSpawnLevelCap, ref levelUnlocked);
		m_showShieldTutorialWhenTooManyMisses &= (GameData.GetInstance().GetPlayerData().GetCurrentLevel() <= CoreValues.Get().Tutorials.DynamicShieldMaxPlayerLevel);
		base.Friendly = true;
	}

	private void Update()
	{
		UpdateBlocks();
		// Item bonuses and the tutorial factor speed recharge: a 0.25 bonus with factor 2 advances
		// the cooldown 2.5 seconds per second.
		float num = 1f + ItemEffects.GetInstance().GetItemEffectPercentage(EItemEffectType.IncreaseShieldRechargeRate);
		num *= m_tutorialShieldChargeReloadFactor;
		m_CoolDown.Process(Time.deltaTime * num);
	}

	public PlayerCooldown GetCooldown()
	{
		return m_CoolDown;
	}

	public bool IsOnCooldown()
	{
		return m_CoolDown.GetNumCharges() == 0;
	}

	public EShieldHitResult TestForBlock(AttackInfo atk)
	{
		if (atk.Blockable)
		{
			bool flag = false;
			flag = WasAttackBlocked(atk);
			if (flag)
			{
				m_bShieldHitFlashActive = true;
				m_fShieldHitFlash = 1f;
				float shieldBlockDamageScale = GameData.GetInstance().GetPlayerData().GetShieldBlockDamageScale(atk.Level);
				// Damage is scaled, not removed, and Blockable is cleared so this AttackInfo is
				// not tested against the shield again.
				atk.Damage *= shieldBlockDamageScale;
				atk.Blocked = true;
				atk.Blockable = false;
				ItemEffects.GetInstance().OnTriggerEvent(EItemEffectTrigger.OnBlock);
				m_shieldBlocksMissed = 0;
				return EShieldHitResult.PartBlocked;
			}
			return EShieldHitResult.PassedThrough;
		}
		return EShieldHitResult.PassedThrough;
	}

	public override void OnAttacked(AttackInfo atk)
	{
		Player player = Game.GetInstance().GetPlayer();
		player.OnAttacked(atk);
	}

	public void BlockNPCAttackID(int iID)
	{
		// Taps register only while a charge remains; the count is stored before spending, so 1
		// marks the block that used the last charge.
		if (m_CoolDown.GetNumCharges() > 0)
		{
			PlayerShieldBlock playerShieldBlock = new PlayerShieldBlock(Vector3.one, Vector3.one);
			m_BlockTaps.Add(playerShieldBlock);
			playerShieldBlock.m_iNPCAttackID = iID;
			playerShieldBlock.m_fAge = 0f;
			playerShieldBlock.m_iChargesLeft = m_CoolDown.GetNumCharges();
			PTAudio.GetInstance().Play("Player_ShieldSuccess", base.transform.position);
			m_CoolDown.ConsumeCharge();
			Analytics.GetCastedInstance().GetStatsTracker().Count(AnalyticsStatsTracker.ECount.ShieldUses);
		}
	}

	private void UpdateBlocks()
	{
		int count = m_BlockTaps.Count;
		float deltaTime = Time.deltaTime;
		// Iterating backwards keeps RemoveAt from skipping an entry; taps expire 8 seconds after
		// creation whether used or not.
		for (int num = count - 1; num >= 0; num--)
		{
			m_BlockTaps[num].m_fAge += deltaTime;
			if (m_BlockTaps[num].m_fAge >= k_fBlockTapValidTime)
			{
				m_BlockTaps.RemoveAt(num);
			}
		}
	}

	public bool IsAttackBlocked(int NPCAttackID)
	{
		for (int i = 0; i < m_BlockTaps.Count; i++)
		{
			PlayerShieldBlock playerShieldBlock = m_BlockTaps[i];
			if (playerShieldBlock.m_iNPCAttackID == NPCAttackID)
			{
				return true;
			}
		}
		return false;
	}

	private bool WasAttackBlocked(AttackInfo atk)
	{
		// The HUD is told on every call, whether or not a matching tap exists.
		HUDThreatIndicator.OnAttackReachedPlayerShield(atk.NPCAttackID);
		Camera mainCamera = Game.GetInstance().GetCameraManager().GetMainCamera();
		Vector3 vector = mainCamera.WorldToScreenPoint(atk.OriginPos);
		Vector3 vector2 = mainCamera.WorldToScreenPoint(atk.HitPos);
		new Vector2(vector.x - vector2.x, vector.y - vector2.y).Normalize();
		for (int i = 0; i < m_BlockTaps.Count; i++)
		{
			PlayerShieldBlock playerShieldBlock = m_BlockTaps[i];
			if (playerShieldBlock.m_iNPCAttackID == atk.NPCAttackID)
			{
				if (m_BlockTaps[i].m_iNPCAttackID != m_iLastBlockedAttackID)
				{
					m_iLastBlockedAttackID = m_BlockTaps[i].m_iNPCAttackID;
				}
				GameObject gameObject = PTPoolManager.AllocFromPool(m_ImpactEffect);
				gameObject.transform.parent = base.transform.parent;
				gameObject.transform.position = atk.HitPos;
				// LookRotation aims forward along the hit normal, and the 90 degree turn about X
				// brings the effect's up axis onto it.
				gameObject.transform.rotation = Quaternion.LookRotation(atk.HitNormal) * Quaternion.Euler(90f, 0f, 0f);
				if (playerShieldBlock.m_iChargesLeft == 1)
				{
					PTAudio.GetInstance().Play("Player_ShieldBlockLast", base.transform.position);
				}
				else
				{
					PTAudio.GetInstance().Play("Player_ShieldBlock", base.transform.position);
				}
				return true;
			}
		}
		return false;
	}

	public void SetTutorialShieldChargeReloadFactor(float factor)
	{
		m_tutorialShieldChargeReloadFactor = factor;
	}

	public void OnFailedToBlockAttack()
	{
		if (m_showShieldTutorialWhenTooManyMisses && (Game.GetInstance() == null || !Game.GetInstance().IsInMultiplayer()))
		{
			if (!GameData.GetInstance().GetStatTracker().Stats.ContainsKey("ShieldThreatsBlockedTotalCount"))
			{
				// The stat is added at zero so it exists before it is read.
				GameData.GetInstance().GetStatTracker().Stats.Add("ShieldThreatsBlockedTotalCount", 0.0);
			}
			// Misses count only while total blocks stay at or below the configured maximum; at the
			// consecutive-miss threshold any shown tutorial is aborted and destroyed before a new
			// one is shown, and the count restarts.
			if (!(GameData.GetInstance().GetStatTracker().GetValue("ShieldThreatsBlockedTotalCount") > CoreValues.Get().Tutorials.DynamicShieldMaxShieldBlocks))
			{
				m_shieldBlocksMissed++;
				if (m_shieldBlocksMissed >= CoreValues.Get().Tutorials.DynamicShieldConcecutiveBlockFailCount)
				{
					if (m_shieldMissTutorialInst != null)
					{
						m_shieldMissTutorialInst.GetComponent<PTTutorial>().OnAbort();
						Object.DestroyImmediate(m_shieldMissTutorialInst);
					}
					m_shieldMissTutorialInst = Object.Instantiate(m_shieldMissTutorialPrefab);
					m_shieldMissTutorialInst.GetComponent<PTTutorial>().Show();
					m_shieldBlocksMissed = 0;
				}
			}
		}
	}
}
