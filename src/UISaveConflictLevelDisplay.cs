/*
 * Shows a given name, level and within-level XP as a level label and fill bar, independent of live
 * player data; level is clamped to 1 through the level cap.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISaveConflictLevelDisplay : MonoBehaviour
{
	public TMPro.TextMeshProUGUI m_levelText;

	public TMPro.TextMeshProUGUI m_nameText;

	public Image m_xpBar;

	private const float k_fBarFillZero = 0.013f;

	private const float k_fBarFillOne = 0.992f;

	public void Setup(string name, int level, int xpWithinLevel)
	{
		level = Mathf.Clamp(level, 1, GameDataLevelling.GetPlayerLevelCap());
		GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
		int xPInLevel = playerData.GetXPInLevel(level);
		// Clamped fraction, so 300 of 200 XP still gives a full bar; the cap level always shows
		// full.
		float value = Mathf.Clamp01((float)xpWithinLevel / (float)xPInLevel);
		if (level == GameDataLevelling.GetPlayerLevelCap())
		{
			value = 1f;
		}
		m_levelText.text = string.Format(GameText.Get("STR_FORMAT_INT", false), level);
		m_xpBar.fillAmount = Mathf.Lerp(k_fBarFillZero, k_fBarFillOne, value);
		if (m_nameText != null)
		{
			m_nameText.text = name;
		}
	}
}
