/*
 * Fills one VIP level's panel from core values: title, six benefit lines in the level's colour,
 * and a tokens-needed line shown for the level just above the player's. The title of the player's
 * own VIP level pulses between two colours each frame along a curve.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VIPBenefitsList : MonoBehaviour
{
	[SerializeField]
	private DrateLinMeshPro m_title;

	[SerializeField]
	private DrateLinMeshPro m_requires;

	[SerializeField]
	private DrateLinMeshPro[] m_benefits;

	[SerializeField]
	private Image[] m_panels;

	[SerializeField]
	private Image m_vipIconBG;

	[SerializeField]
	private AnimationCurve m_highlightinFadeCurve;

	[SerializeField]
	private Color[] m_highlightingColors;

	private bool m_highlighted;

	private float m_highlightTimer;

	public void Refresh(int level)
	{
		VIPBen vIPBen = CoreValues.Get().VIPBens[level];
		m_title.text = GameText.Get("STR_VIP_TITLE_" + level, false);
		m_title.color = vIPBen.Colour;
		int vIPLevel = GameData.GetInstance().GetPlayerData().GetVIPLevel();
		bool flag = level <= vIPLevel;
		m_vipIconBG.gameObject.SetActive(flag);
		m_requires.gameObject.SetActive(!flag);
		// E.g. a VIP 2 player sees the requirement text on level 3 alone.
		if (level - 1 == vIPLevel)
		{
			m_requires.gameObject.SetActive(true);
		}
		else
		{
			m_requires.gameObject.SetActive(false);
		}
		m_highlighted = vIPLevel == level;
		m_benefits[0].text = MultiplierToPercentageString(vIPBen.LDQ);
		m_benefits[0].color = vIPBen.Colour;
		m_benefits[1].text = MultiplierToPercentageString(vIPBen.CuRe);
		m_benefits[1].color = vIPBen.Colour;
		m_benefits[2].text = MultiplierToPercentageString(vIPBen.RR);
		m_benefits[2].color = vIPBen.Colour;
		List<CS> crSlots = CoreValues.Get().CrSlots;
		int num = 0;
		// Counts crafting slots flagged VIP whose FL equals this level.
		for (int i = 0; i < crSlots.Count; i++)
		{
			if (crSlots[i].VIP && crSlots[i].FL == level)
			{
				num++;
			}
		}
		m_benefits[3].text = GetCraftingBonusString(num, vIPBen.CrSp);
		m_benefits[3].color = vIPBen.Colour;
		m_benefits[4].text = GetPatrolBonusString(vIPBen.PInc, vIPBen.PReg);
		m_benefits[4].color = vIPBen.Colour;
		m_benefits[5].text = GetSpecialBenefitString(level, vIPBen.LoyaltyCrates);
		m_benefits[5].color = vIPBen.Colour;
		m_requires.text = string.Format(GameText.Get("STR_X_VIP_TOKENS_TO_UNLOCK", false), CoreValues.Get().VIPBens[level].UnlockAt);
	}

	private void Update()
	{
		if (m_highlighted)
		{
			m_highlightTimer += Time.deltaTime;
			if (m_highlightTimer > 1f)
			{
				// Wraps the timer into 0 to 1 so the curve loops every second.
				m_highlightTimer -= 1f;
			}
			float t = m_highlightinFadeCurve.Evaluate(m_highlightTimer);
			m_title.color = Color.Lerp(m_highlightingColors[0], m_highlightingColors[1], t);
		}
	}

	private string MultiplierToPercentageString(float value)
	{
		// Rounds to a whole percent above 100; e.g. 1.25 gives 125 - 100 = 25, and 1.0 gives 0,
		// shown as a dash.
		int num = (int)(value * 100f + 0.5f) - 100;
		if (num == 0)
		{
			return "-";
		}
		return string.Format(GameText.Get("STR_PLUS_PERCENTAGE", false), num);
	}

	private string GetSpecialBenefitString(int level, bool loyaltyCrates)
	{
		UnlockDefs unlockDefs = GameData.GetInstance().GetUnlockDefs();
		// An unlock definition tied to this VIP level adds the gold armour text; loyalty crates
		// add their text on a new line.
		UnlockDef unlockDef = unlockDefs.UnlockDefList.Find((UnlockDef x) => x.m_vip == level);
		string text = "-";
		if (unlockDef != null)
		{
			if (text == "-")
			{
				text = GameText.Get("STR_COLOR_AURIC_ARMOUR_GOLD", false);
			}
			else
			{
				text += GameText.Get("STR_COLOR_AURIC_ARMOUR_GOLD", false);
			}
		}
		if (loyaltyCrates)
		{
			if (text == "-")
			{
				text = GameText.Get("STR_LOYALTY_CRATES", false);
			}
			else
			{
				text = text + "\n" + GameText.Get("STR_LOYALTY_CRATES", false);
			}
		}
		return text;
	}

	/// <summary>
	/// Each bonus helper starts from a dash and joins later parts with a newline, so a line reads a
	/// dash only when no bonus applies.
	/// </summary>
	private string GetPatrolBonusString(int increase, float regen)
	{
		string text = "-";
		if (increase > 0)
		{
			text = string.Format(GameText.Get("STR_PLUS_X_PATROLS", false), increase);
		}
		// Regen counts only above 1, so a multiplier of exactly 1 adds nothing.
		if (regen > 1f)
		{
			if (text == "-")
			{
				text = string.Format(GameText.Get("STR_PLUS_X_PATROL_REGEN", false), MultiplierToPercentageString(regen));
			}
			else
			{
				text = text + "\n" + string.Format(GameText.Get("STR_PLUS_X_PATROL_REGEN", false), MultiplierToPercentageString(regen));
			}
		}
		return text;
	}

	private string GetCraftingBonusString(int craftingSlots, float craftingSpeed)
	{
		string text = "-";
		// Speed shows only above 1; the extra slot count follows on a new line when positive.
		if (craftingSpeed > 1f)
		{
			text = string.Format(GameText.Get("STR_CRAFTING_SPEED", false), MultiplierToPercentageString(craftingSpeed));
		}
		if (craftingSlots > 0)
		{
			if (text == "-")
			{
				text = string.Format(GameText.Get("STR_ADDITIONAL_CRAFTING_SLOT", false), craftingSlots);
			}
			else
			{
				text = text + "\n" + string.Format(GameText.Get("STR_ADDITIONAL_CRAFTING_SLOT", false), craftingSlots);
			}
		}
		return text;
	}

	/// <summary>
	/// Can override the visibility Refresh chose for the requirement text.
	/// </summary>
	public void ShowRequirement(bool show)
	{
		m_requires.gameObject.SetActive(show);
	}
}
