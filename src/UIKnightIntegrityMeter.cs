/*
 * Shows the player's structural integrity as one of four states. It tints the inner and glow
 * images from m_integrityColors and pulses the glow faster as the state worsens. In the gameplay
 * HUD it also swaps between the meter images and the knight head image. RepairKnight queues the
 * repair dialog with a blurred background.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIKnightIntegrityMeter : MonoBehaviour
{
	public Image m_outerImage;
	public Image m_innerImage;
	public Image m_glowImage;
	
	public Color[] m_integrityColors;

	private int m_iState = 0;

	/// <summary>
	/// Starts at -1, so the first Update always differs from it and refreshes.
	/// </summary>
	private float m_integrity = -1f;

	private const float c_glowRateYellow = 3f;
	private const float c_glowRateOrange = 6f;
	private const float c_glowRateRed = 12f;

	[SerializeField] bool m_isInGameplayHud = false;
	[SerializeField] Image m_KnightHead;

	bool m_isVisible = false;

	private void Update()
	{
		float integrity = 1f;

		if (GameData.GetInstance().IsPeriodicChallengeActive())
		{
			integrity = 1f;
		}
		else
		{
			integrity = GameData.GetInstance().GetPlayerData().GetStructuralIntegrity();
		}

		if (integrity != m_integrity)
		{
			m_iState = 0;

			// Example: with TFP 0.5 and MH 0.2, integrity 0.1 gives state 3, 0.3 gives state 2
			// because it is below the 0.35 midpoint, 0.4 gives state 1, and 0.6 gives state 0.
			if (integrity < CoreValues.Get().StrInt.MH)			m_iState = 3;
			else if (integrity < (CoreValues.Get().StrInt.TFP+CoreValues.Get().StrInt.MH) * 0.5f)	m_iState = 2;
			else if (integrity < CoreValues.Get().StrInt.TFP)	m_iState = 1;

			if(m_isInGameplayHud)
			{
				UpdateVisibility(m_iState);
			}

			Refresh ();
		}
	}

	void UpdateVisibility(int iState)
	{
		bool visible = (iState > 0) ? true : false;

		if(m_isVisible != visible)
		{
			m_outerImage.enabled = visible;
			m_innerImage.enabled = visible;
			m_glowImage.enabled = visible;
			m_KnightHead.enabled = !visible;
		}

		m_isVisible = visible;
	}

	private void Refresh()
	{
		bool bVis = m_iState > 0;

		float glowRate = 0f;
		switch (m_iState)
		{
		case 0:	glowRate = 0f; break;
		case 1:	glowRate = c_glowRateYellow; break;
		case 2:	glowRate = c_glowRateOrange; break;
		case 3:	glowRate = c_glowRateRed; break;
		}

		// m_integrityColors needs an entry for each state from 0 to 3.
		m_innerImage.color = m_integrityColors [m_iState];
		m_glowImage.color = m_integrityColors [m_iState];
		m_glowImage.enabled = bVis;

		if (bVis)
		{
			// Glow alpha swings between 0 and 1; at the red rate of 12 one cycle takes about 0.52
			// s.
			float glow = Mathf.Sin(RealTime.time * glowRate) * 0.5f + 0.5f;
			Color col = m_glowImage.color;
			col.a = glow;
			m_glowImage.color = col;
		}
	}

	public void RepairKnight()
	{
		UIDialog_RepairKnight repairKnight_dialog = (UIDialog_RepairKnight)PTUIDialogManager.GetListedDialog ("UIDialog_RepairKnight");
		PTUIDialogManager.QueueDialog ((PTUIDialogBase)repairKnight_dialog, PTUIDialogManager.BackgroundMode.Blur, 0.0f);
	}
}
