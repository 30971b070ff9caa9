/*
 * Plays the level-up sequence and then hands the player on to a chosen screen. Enter reads the
 * score results to prime the XP display, hides the reward items and queues the ones that apply at
 * the current level: hit points, then customisation, quest slot and gold if they apply. Process
 * steps a phase machine each frame: XP animation, XP bar move, rewards panel, and then one queued
 * reward popup at a time before the continue button is enabled. ContinueButtonPressed credits any
 * hard currency reward, saves, re-enables the currency bar buttons and activates the screen given
 * to SetNextScreen.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIScreen_LevelUp : UIScreen
{
	/// <summary>
	/// Set by each constructor, so GetInstance returns the most recently constructed screen, or
	/// null before any exists.
	/// </summary>
	public static UIScreen_LevelUp				s_instance			= null;

	public UIPlayerLevelDisplay					m_playerLevelDisplay;
	public PTPauseFriendlyParticleSystem		m_sparkles;
	public PTUIScreenButton						m_continueButton;
	public PTUITweener							m_barGroupTweener;
	public PTUITweener							m_rewardsGroupTweener;
	public LevelUpRewardItem					m_rewardItemForge;
	public LevelUpRewardItem					m_rewardItemHP;
	public LevelUpRewardItem					m_rewardItemCustomisation;
	public LevelUpRewardItem					m_rewardItemQuest;
	public LevelUpRewardItem					m_rewardItemGold;

	private EPhase m_phase;
	private float m_phaseTimer;
	/// <summary>
	/// Filled in Enter and drained from the front in DisplayRewards, so rewards pop in the order
	/// they were added.
	/// </summary>
	private List< LevelUpRewardItem > m_rewardItems = new List< LevelUpRewardItem >();
	/// <summary>
	/// Reset to zero on each Enter; shown on the gold item but credited only in
	/// ContinueButtonPressed.
	/// </summary>
	private int m_hardCurrencyReward;
	/// <summary>
	/// Empty until SetNextScreen is called; used as the target when continue is pressed.
	/// </summary>
	private string m_nextScreenName = string.Empty;
	
	/// <summary>
	/// Delays are in seconds, compared against accumulated time steps.
	/// </summary>
	private const float k_fMoveXPBarDelay 			= 0.25f;
	private const float k_fShowRewardsPanelDelay 	= 0.25f;
	private const float k_fTimeBetweenRewardPopups 	= 0.35f;

	/// <summary>
	/// Phases advance in declared order; Idle ends the sequence and no case handles it.
	/// </summary>
	public enum EPhase
	{
		AnimateXP,
		MoveXPBar,
		ShowRewardsPanel,
		DisplayRewards,
		Idle
	};

	public UIScreen_LevelUp()
	{
		s_instance = this;
	}

	public static UIScreen_LevelUp GetInstance()
	{
		return s_instance;
	}

	public void SetNextScreen(string nextScreenName)
	{
		m_nextScreenName = nextScreenName;
	}

	public override void Enter()
	{
		ScoreDataResults results = ScoreData.GetInstance().GetResults();
		// The display starts from the level and XP recorded before the gain so the gain can be
		// animated.
		m_playerLevelDisplay.InitAnimatedXPGain( results.m_levelBefore, results.m_xpBefore );
		m_phase = EPhase.AnimateXP;
		// Continue stays disabled until DisplayRewards has popped every queued reward.
		m_continueButton.SetInteractable( false );

		m_barGroupTweener.Reset();
		m_rewardsGroupTweener.Reset();

		GameData gameData = GameData.GetInstance();
		GameDataPlayer playerData = gameData.GetPlayerData();
		int playerLevel = playerData.GetCurrentLevel();

		// All five items start hidden so each appears only when its popup plays.
		m_rewardItemForge.Hide();
		m_rewardItemHP.Hide();
		m_rewardItemCustomisation.Hide();
		m_rewardItemQuest.Hide();
		m_rewardItemGold.Hide();

		// Hit points are queued with no condition, so the queue is never empty on entry to the
		// popups.
		m_rewardItemHP.Init( GameText.Get( "STR_LEVELUPREWARD_HITPOINTS" ) );
		m_rewardItems.Add( m_rewardItemHP );

		int numCustomisationRewards = gameData.GetUnlockDefs().GetNumItemsUnlockedAtLevel( playerLevel );
		if ( numCustomisationRewards > 0 )
		{
			// Two or more unlocks use the plural text, exactly one the singular.
			if ( numCustomisationRewards > 1 )
			{
				m_rewardItemCustomisation.Init( GameText.Get( "STR_LEVELUPREWARD_CUSTOMISATIONS" ) );
			}
			else
			{
				m_rewardItemCustomisation.Init( GameText.Get( "STR_LEVELUPREWARD_CUSTOMISATION" ) );
			}
			m_rewardItems.Add( m_rewardItemCustomisation );
		}

		string stringId = gameData.GetQuestSystem().GetQuestSlotUnlockStringId( playerLevel );
		// A null id means no quest slot unlocks at this level.
		if ( stringId != null )
		{
			m_rewardItemQuest.Init( GameText.Get( stringId ) );
			m_rewardItems.Add( m_rewardItemQuest );
		}

		string levelUpGoldNameType = "LevelUpGold";

		string playerLevelString = playerLevel.ToString();
		// The gold reward is looked up by the level as text, so level 7 uses the "7" entry; if
		// none exists, the "Default" entry is tried.
		RewardInstance rewardInstance = GameData.GetInstance().GetRewardSystem().CreateRewardInstance( levelUpGoldNameType, playerLevelString, playerLevel, true );
		if( rewardInstance == null )
		{
			//if nothing is found in the big table, use the default
			rewardInstance = GameData.GetInstance().GetRewardSystem().CreateRewardInstance( levelUpGoldNameType, "Default", playerLevel, false );
		}

		m_hardCurrencyReward = 0;
		if ( rewardInstance != null )
		{
			RewardInstanceDataCurrency currency = rewardInstance.GetInstanceData() as RewardInstanceDataCurrency;
			// Only hard currency counts; any other data leaves the reward at zero and queues no
			// gold item.
			if ( currency != null && currency.m_curType == ECurrencyType.Hard )
			{
				m_hardCurrencyReward = currency.m_count;
			}
		}

		if ( m_hardCurrencyReward > 0 )
		{
			m_rewardItemGold.Init( GameText.Get( "STR_LEVELUPREWARD_GOLD" ) + " " + GameText.GetCurrencyString( ECurrencyType.Hard, m_hardCurrencyReward ) );
			m_rewardItems.Add( m_rewardItemGold );
		}
		
		Analytics.GetCastedInstance().RecordEvent_LevelUp( playerLevel );
		AchievementManager.GetInstance().OnNewLevelReached( playerLevel );

		// Currency bar buttons stay off until ContinueButtonPressed turns them back on.
		UICurrencyBar.GetInstance().SetButtonsEnabled(false);
	}

	public override void Process( float fTimeStep )
	{
		base.Process( fTimeStep );

		switch( m_phase )
		{
			case EPhase.AnimateXP:
			{
				// The XP animation starts only once the screen is Active.
				if ( m_playerLevelDisplay.IsWaitingToAnimate() && m_eScreenState == PTUIScreenState.Active )
				{
					m_playerLevelDisplay.BeginAnimatedXPGain();
					UICurrencyBar.GetInstance().LockDisplay( true, true );
				}

				// Checking both conditions means the phase moves on only after the animation has
				// started and then finished.
				if ( !m_playerLevelDisplay.IsWaitingToAnimate() && m_playerLevelDisplay.HasFinishedAnimating() )
				{
					m_phase = EPhase.MoveXPBar;
					m_barGroupTweener.Play( true );
					m_phaseTimer = 0.0f;
				}
				break;
			}

			case EPhase.MoveXPBar:
			{
				// The rewards panel and sparkles start once more than 0.25 s has passed since the
				// bar tween began.
				m_phaseTimer += fTimeStep;
				if ( m_phaseTimer > k_fMoveXPBarDelay )
				{
					m_phase = EPhase.ShowRewardsPanel;
					m_rewardsGroupTweener.Play( true );
					m_phaseTimer = 0.0f;

					m_sparkles.Play();
				}
				break;
			}

			case EPhase.ShowRewardsPanel:
			{
				m_phaseTimer += fTimeStep;
				if ( m_phaseTimer > k_fShowRewardsPanelDelay )
				{
					m_phase = EPhase.DisplayRewards;
					m_phaseTimer = 0.0f;
				}
				break;
			}

			case EPhase.DisplayRewards:
			{
				// The timer counts down and is zero on entry, so with three rewards they pop at
				// about 0, 0.35 and 0.70 s, and Idle follows at about 1.05 s.
				m_phaseTimer -= fTimeStep;
				if ( m_phaseTimer <= 0.0f )
				{
					if( m_rewardItems.Count > 0 )
					{
						m_rewardItems[ 0 ].Play();
						m_rewardItems.RemoveAt( 0 );
						m_phaseTimer = k_fTimeBetweenRewardPopups;
					}
					else
					{
						m_phase = EPhase.Idle;
						m_continueButton.SetInteractable( true );
					}
				}
				break;
			}
		}
	}

	public void ContinueButtonPressed()
	{
		// Gold is credited here, not in Enter, and a save is requested right after.
		if ( m_hardCurrencyReward > 0 )
		{
			GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
			playerData.AddCurrency( m_hardCurrencyReward, ECurrencyType.Hard );

			GameData.GetInstance().RequestSaveGame();
		}

		UICurrencyBar.GetInstance().SetButtonsEnabled(true);

		PTUIScreenManager.ActivateScreen( m_nextScreenName, PTUIScreenActivate.Normal );
	}
}
