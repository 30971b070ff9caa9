/*
 * Health bar for the enemy that the attackable manager picks for display. Each Process call checks
 * for a new pick and, when it changes, sets the faction icon and level label. When the pick goes
 * away, the bar fades out over a quarter second. While a target is set, its HP is mapped onto the
 * bar fill.
 */
using UnityEngine;
using TMPro;


//------------------------------------------------------------------------------------------------------------------------------
public class HUDEnemyHealthBar : MonoBehaviour
{
	//------------------------------------------------------------------------------------------------------------------------------
	public UnityEngine.UI.Image		m_barFill;
	public TextMeshProUGUI 			m_barLabel;
	public CanvasGroup				m_barRoot;

	public UnityEngine.UI.Image		m_iconOrk;
	public UnityEngine.UI.Image		m_iconChaos;
	public UnityEngine.UI.Image		m_iconNeutral;
	
	private AttackableObjectReference		m_EnemyForHealthBar;

	private float m_fade;
	private bool m_visible;

	/// <summary>
	/// This is the fill range for a living target; only an HP ratio of 0 or less shows an empty
	/// bar.
	/// </summary>
	private const float k_fBarFillMin = 0.045f;
	private const float k_fBarFillMax = 0.985f;

	public void Awake()
	{
		Reset();
	}

	public void Reset()
	{
		m_EnemyForHealthBar = null;
		m_barRoot.gameObject.SetActive( false );
		m_iconOrk.gameObject.SetActive( false );
		m_iconChaos.gameObject.SetActive( false );
		m_iconNeutral.gameObject.SetActive( false );
		m_barFill.fillAmount = 0.0f;
		m_fade = 0;
		m_visible = false;
	}

	public void Process()
	{	
		AttackableObjectReference bestAtk = AttackableObjectManager.GetCurrentEnemyForHealthBar();

		// The work below runs only when the pick changes, so the icons and label are not rebuilt
		// every frame.
		if( bestAtk != m_EnemyForHealthBar )
		{
			m_EnemyForHealthBar = bestAtk;

			if( bestAtk == null || !bestAtk.IsValid() )
			{
				m_visible = false;
				m_EnemyForHealthBar = null;
			}
			else
			{
				FactionType eFaction = bestAtk.Attackable.Faction;

				bool isOrk = eFaction == FactionType.Ork;
				bool isChaos = eFaction == FactionType.Chaos;
				bool isNeutral = !(isOrk || isChaos);

				m_iconOrk.gameObject.SetActive( isOrk );
				m_iconChaos.gameObject.SetActive( isChaos );
				m_iconNeutral.gameObject.SetActive( isNeutral );

				m_visible = true;
				// A new target is shown at full alpha straight away, with no fade-in.
				m_fade = 1;

				m_barRoot.gameObject.SetActive( true );
				m_barRoot.alpha = m_fade;

				string strName = string.Empty;
				// NPCKnight names are shown exactly as stored; all other names are looked up
				// through GameText.
				if (bestAtk.Attackable as NPCKnight)
				{
					strName = bestAtk.Attackable.DisplayName;
				}
				else
				{
					strName = GameText.Get(bestAtk.Attackable.DisplayName);
				}
				m_barLabel.text = string.Format( GameText.Get("STR_LEVELABBREVIATED"), strName, bestAtk.Attackable.GetLevel() );
			}
		}

		// The bar fades only while there is no valid pick. At 4 per second, a fully visible bar is
		// hidden after 0.25 s.
		if( m_fade > 0 && !m_visible )
		{
			m_fade = Mathf.Max( 0, m_fade - Time.deltaTime*4 );
			m_barRoot.alpha = m_fade;
			if(m_fade <= 0.0f)
			{
				m_barRoot.gameObject.SetActive(false);
			}
		}

		if( m_EnemyForHealthBar != null )
		{
			if( m_EnemyForHealthBar.IsValid() )
			{
				AttackableObject atk = m_EnemyForHealthBar.Attackable;

				float maxHP = atk.GetInitialHP();

				// A max HP of 0 or less leaves the fill as it was, which avoids a division by
				// zero.
				if( maxHP > 0 )
				{
					float hpRatio = atk.GetHP() / maxHP;
					
					if( hpRatio <= 0 )
					{
						m_barFill.fillAmount = 0.0f;
					}
					else
					{
						// For example, half HP gives 0.045 + 0.5 × 0.94 = 0.515.
						m_barFill.fillAmount = Mathf.Lerp( k_fBarFillMin, k_fBarFillMax, hpRatio );
					}
				}
			}
			else
			{
				m_barFill.fillAmount = 0.0f;
			}
		}
	}
}

//------------------------------------------------------------------------------------------------------------------------------
