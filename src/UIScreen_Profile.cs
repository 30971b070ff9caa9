/*
 * Profile screen: on entry it shows the gear score, then recalculates the player's stats and
 * writes four values, one per line, into the first text block.
 */
using UnityEngine;
using TMPro;

public class UIScreen_Profile : UIFrontEndScreen
{
  [SerializeField]
  private TextMeshProUGUI m_values1 = null;

  [SerializeField]
  private TextMeshProUGUI m_values2 = null;

  [SerializeField]
  private TextMeshProUGUI m_gearScoreText = null;

  public override void Enter()
  {
    GameDataPlayer p = GameData.GetInstance().GetPlayerData();

    int gearScore = p.GetGearScore();

    m_gearScoreText.text = gearScore.ToString();

    p.RecalcStats();
    PlayerStats stats = p.GetStats(); 

    // "n0" rounds the crit float values to whole numbers, e.g. 0.25 shows as "0".
    m_values1.text =
      stats.m_iItemToughness.ToString("n0") + "\n" +
      stats.m_iItemStrength.ToString("n0") + "\n" +
      stats.m_fCritChance.ToString("n0") + "\n"+
      stats.m_fCritDamage.ToString("n0");
    base.Enter();
  }
}
