using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HUD marker over an incoming enemy attack. A shield threat can be blocked by tapping it until the
/// attack reaches the shield; a melee marker starts the melee when tapped.
/// </summary>
public class HUDThreatIndicator : PTPoolable
{
	public bool m_IsMelee = false;

	/// <summary>
	/// Filled by the fraction of warning time left.
	/// </summary>
	public Image m_TimerFill;
	public GameObject m_PulseNode;

	private static List<HUDThreatIndicator> s_ActiveIndicators = new List<HUDThreatIndicator>();

	private int m_iNPCAttackID = 0;
	private bool m_bBlocked = false;
	private bool m_bReachedShield = false;
	private Vector3 m_vScreenPos = Vector3.zero;

	private AttackableLargeEnemy m_MeleeAttackable = null;
	private MeleeEnemy m_MeleeEnemy = null;

	private HUD m_HUD;
	private Camera m_Cam;

	public override void OnAllocFromPool()
	{
		m_HUD = Game.GetInstance().GetHUD();
		m_Cam = Game.GetInstance().GetCameraManager().GetMainCamera();

		m_bBlocked = false;
		m_bReachedShield = false;
		m_MeleeAttackable = null;
		m_MeleeEnemy = null;
		TogglePulsing(false);

		s_ActiveIndicators.Add(this);
	}

	public override void OnReturnToPool()
	{
		s_ActiveIndicators.Remove(this);
	}

	public void OnThreatStart(int iNPCAttackID, float fDuration)
	{
		m_iNPCAttackID = iNPCAttackID;
	}

	public void OnMeleeIndicatorStart(AttackableLargeEnemy meleeAttackable, MeleeEnemy meleeEnemy)
	{
		m_MeleeAttackable = meleeAttackable;
		m_MeleeEnemy = meleeEnemy;
	}

	/// <summary>
	/// Places the marker over the world position and shows the fraction of warning time left.
	/// </summary>
	public void UpdateState(Vector3 vWorldPos, float fTimeLeft)
	{
		m_vScreenPos = m_Cam.WorldToScreenPoint(vWorldPos);
		transform.localPosition = m_HUD.ScreenCoordsToCanvasCoords(new Vector2(m_vScreenPos.x, m_vScreenPos.y));

		if (m_TimerFill != null)
		{
			m_TimerFill.fillAmount = fTimeLeft;
		}
	}

	public Vector3 GetScreenPos()
	{
		return m_vScreenPos;
	}

	public void TogglePulsing(bool bPulsing)
	{
		if (m_PulseNode != null)
		{
			m_PulseNode.SetActive(bPulsing);
		}
	}

	public bool IsStillBlockable()
	{
		return !m_bBlocked && !m_bReachedShield;
	}

	/// <summary>
	/// A tap on the marker: false once it can no longer be blocked. Blocking a shield threat
	/// registers its attack with the player's shield; a melee marker starts the melee.
	/// </summary>
	public bool ThreatBlocked()
	{
		if (!IsStillBlockable())
		{
			return false;
		}

		m_bBlocked = true;
		Player player = Game.GetInstance().GetPlayer();
		if (m_IsMelee)
		{
			if (m_MeleeAttackable != null)
			{
				player.BeginMelee(m_MeleeAttackable, m_MeleeEnemy);
			}
		}
		else
		{
			player.GetShield().BlockNPCAttackID(m_iNPCAttackID);
		}
		return true;
	}

	public void OnThreatEnded()
	{
		PTPoolManager.ReturnToPool(gameObject);
	}

	public void OnThreatEliminated()
	{
		PTPoolManager.ReturnToPool(gameObject);
	}

	public static void OnAttackReachedPlayerShield(int iNPCAttackID)
	{
		foreach (HUDThreatIndicator indicator in s_ActiveIndicators)
		{
			if (!indicator.m_IsMelee && indicator.m_iNPCAttackID == iNPCAttackID)
			{
				indicator.m_bReachedShield = true;
			}
		}
	}
}
