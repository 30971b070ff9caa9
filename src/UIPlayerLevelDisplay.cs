/*
 * Shows the player's level, optional knight name and an XP fill bar, normally tracking player data
 * each frame. A caller can freeze the display at an earlier level and XP with InitAnimatedXPGain,
 * then BeginAnimatedXPGain eases the shown values up to the current ones before tracking resumes.
 * SetLocked holds the display still and starts that animation on unlock if the data moved
 * meanwhile.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPlayerLevelDisplay : MonoBehaviour
{
	private enum EState
	{
		Default,
		AnimatedXPGain_Waiting,
		AnimatedXPGain_Animating
	}

	public TMPro.TextMeshProUGUI m_levelText;

	public TMPro.TextMeshProUGUI m_nameText;

	public Image m_xpBar;

	private EState m_state;

	private int m_displayedLevel;

	private int m_displayedXP;

	private string m_displayedName = string.Empty;

	private float m_xpLerpTimer;

	private float m_xpLerpRate;

	private float m_startingCumulativeXP;

	private float m_currentCumulativeXP;

	private bool m_locked;

	/// <summary>
	/// The fill fraction is remapped into 0.013 to 0.992, so an empty bar still fills 0.013 and a
	/// full one 0.992.
	/// </summary>
	private const float k_fBarFillZero = 0.013f;

	private const float k_fBarFillOne = 0.992f;

	private bool m_audioDone;

	private void Awake()
	{
		// Skipped when a caller has already put the display into an animated state before Awake,
		// so its start values are kept.
		if (m_state == EState.Default)
		{
			GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
			m_displayedLevel = playerData.GetCurrentLevel();
			m_displayedXP = playerData.GetCurrentXP();
			m_displayedName = playerData.GetKnightName();
			m_audioDone = false;
			Refresh();
		}
	}

	public void SetLocked(bool locked)
	{
		// Only the locked-to-unlocked transition checks for changes; the animation runs from the
		// values frozen while locked.
		if (m_locked && !locked)
		{
			GameData instance = GameData.GetInstance();
			GameDataPlayer playerData = instance.GetPlayerData();
			int currentLevel = playerData.GetCurrentLevel();
			int currentXP = playerData.GetCurrentXP();
			if (currentLevel != m_displayedLevel || currentXP != m_displayedXP)
			{
				InitAnimatedXPGain(m_displayedLevel, m_displayedXP);
				BeginAnimatedXPGain();
			}
		}
		m_locked = locked;
	}

	private void Update()
	{
		GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
		GameDataLevelling levellingData = GameData.GetInstance().GetLevellingData();
		switch (m_state)
		{
		case EState.Default:
		{
			int currentLevel = playerData.GetCurrentLevel();
			int currentXP = playerData.GetCurrentXP();
			string knightName = playerData.GetKnightName();
			if (!m_locked && (currentLevel != m_displayedLevel || currentXP != m_displayedXP || knightName != m_displayedName))
			{
				m_displayedLevel = currentLevel;
				m_displayedXP = currentXP;
				m_displayedName = knightName;
				Refresh();
			}
			break;
		}
		case EState.AnimatedXPGain_Waiting:
			break;
		case EState.AnimatedXPGain_Animating:
			// The timer counts down from 1 to 0 over one second of real time, since the rate is 1.
			m_xpLerpTimer = Mathf.Max(0f, m_xpLerpTimer - m_xpLerpRate * RealTime.deltaTime);
			if (m_xpLerpTimer > 0f)
			{
				// The lerp runs from target back to start as the timer falls; e.g. start 100,
				// target 300, timer 0.5 gives smoothstep 0.5 and 200.
				int cumulativeXP = (int)Mathf.Lerp(m_currentCumulativeXP, m_startingCumulativeXP, Mathf.SmoothStep(0f, 1f, m_xpLerpTimer));
				int num = playerData.CalcLevelFromCumulativeXP(cumulativeXP);
				PlayerLevelScaling playerScalingData = levellingData.GetPlayerScalingData(num, true);
				// Converts cumulative XP to XP within the derived level, clamped between 0 and
				// that level's XP requirement.
				cumulativeXP = Mathf.Clamp(cumulativeXP - playerScalingData.iCumulativeXPToThisLevel, 0, playerScalingData.iXPToLevel);
				m_displayedLevel = num;
				m_displayedXP = cumulativeXP;
				Refresh();
			}
			else if (!m_audioDone && m_xpLerpTimer < 0.1f)
			{
				// If the sound has not played yet, the frame the timer reaches zero plays it and
				// puts off the final snap by one frame.
				PTAudio.GetInstance().Play2D("InGameUI_LevelUp_Impact", 1f);
				m_audioDone = true;
			}
			else
			{
				// Ends on the actual current values, so the display matches player data exactly.
				int currentLevel = playerData.GetCurrentLevel();
				int currentXP = playerData.GetCurrentXP();
				m_displayedLevel = currentLevel;
				m_displayedXP = currentXP;
				Refresh();
				m_state = EState.Default;
			}
			break;
		}
	}

	public void InitAnimatedXPGain(int iFromLevel, int iFromXP)
	{
		m_displayedLevel = iFromLevel;
		m_displayedXP = iFromXP;
		m_state = EState.AnimatedXPGain_Waiting;
		Refresh();
	}

	public void BeginAnimatedXPGain()
	{
		GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
		m_startingCumulativeXP = playerData.CalcCumulativeXP(m_displayedLevel, m_displayedXP);
		m_currentCumulativeXP = playerData.CalcCumulativeXP(playerData.GetCurrentLevel(), playerData.GetCurrentXP());
		m_xpLerpTimer = 1f;
		m_xpLerpRate = 1f;
		m_state = EState.AnimatedXPGain_Animating;
		PTAudio.GetInstance().Play2D("InGameUI_LevelUp_Bar", 1f);
	}

	public void CancelAnimatedXPGain()
	{
		m_xpLerpTimer = 0f;
		m_state = EState.Default;
	}

	public bool HasFinishedAnimating()
	{
		return m_state == EState.Default;
	}

	public bool IsWaitingToAnimate()
	{
		return m_state == EState.AnimatedXPGain_Waiting;
	}

	public void Refresh()
	{
		GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
		// Level 0 or below leaves the texts and bar untouched.
		if (m_displayedLevel > 0)
		{
			int xPInLevel = playerData.GetXPInLevel(m_displayedLevel);
			// E.g. 50 of 200 XP gives 0.25, shown as fill 0.013 + 0.25 × 0.979 ≈ 0.258; at the
			// level cap the bar is full.
			float num = (float)m_displayedXP / (float)xPInLevel;
			if (m_displayedLevel == GameDataLevelling.GetPlayerLevelCap())
			{
				num = 1f;
			}
			m_levelText.text = string.Format(GameText.Get("STR_FORMAT_INT", false), m_displayedLevel);
			m_xpBar.fillAmount = Mathf.Lerp(k_fBarFillZero, k_fBarFillOne, num);
			if (m_nameText != null)
			{
				m_nameText.text = m_displayedName;
			}
		}
	}
}
