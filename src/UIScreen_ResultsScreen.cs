/*
 * Runs the end-of-mission results screen for three kinds of challenge: patrol, special mission and
 * normal mission. Enter reads the stored results once, fills in the labels and tweeners, and picks
 * which panel and tween sequence to use. It also fades out the in-game music and remembers where
 * it stopped. Process starts that sequence once the screen is Active, skips it on a mouse release,
 * and unlocks the buttons when it ends, at which point it resumes the remembered track. The
 * Restart and Continue handlers leave the UI, and both clear the low-pass filters through
 * OnExitScreen.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIScreen_ResultsScreen : UIScreen
{
	public PTTweenSequencer m_MissionTweenSequencer;
	public PTTweenSequencer m_PatrolTweenSequencer;
	public PTTweenSequencer m_SpecialTweenSequencer;
	public GameObject	m_patrolMedalPanel;
	public GameObject	m_missionMedalPanel;
	public GameObject	m_specialMedalPanel;
	public DrateLinMeshPro m_title;
	public DrateLinMeshPro m_missionXPlabel;
	public UnityEngine.UI.RawImage m_specialMissionPic;
	public ScoreLineTweener m_baseScoreTweener;
	public ScoreLineTweener m_timeBonusTweener;
	public ScoreLineTweener m_healthBonusTweener;
	public ScoreLineTweener m_killsTweener;
	public ScoreTotalTweener m_totalScoreTweener;
	public UnityEngine.UI.Image m_rankImage;
	public Sprite[] m_rankImageList;
	public DrateLinMeshPro m_rankName;
	public DrateLinMeshPro m_rankBuddyMessage;
	public DrateLinMeshPro m_timeBonus;
	public Color[] m_timeBonusColors;
	public ResultsScreenPatrolMedalTweener m_patrolRankTweener;
	public ResultsScreenPatrolMedalTweener m_patrolMedalTweener;
	public ResultsScreenMedalTweener m_medalTweener;
	public DrateLinCycler m_medalInfoTextCycler;
	public ScoreLineTweener m_missionXPTweener;
	public ScoreLineTweener m_killXPTweener;
	public ScoreTotalTweener m_totalXPTweener;
	public ScoreLineTweener m_medalRewardTweener;
	public ScoreLineTweener m_salvagedOreTweener;
	public ScoreTotalTweener m_totalOreTweener;
	public UINavButton m_restartButton;
	public UINavButton m_continueButton;
	public ResultsBoosterTweener m_boostSalvagedOre;
	public ResultsBoosterTweener m_boostTotalXP;
	private const string c_FEMusicID = "FE_Main";
	/// <summary>
	/// Used both as the fade length and as an offset added to the stop time, so the music resumes
	/// where the fade would have finished.
	/// </summary>
	private const float c_TimeToFadeOutGameMusic = 1f;
	/// <summary>
	/// Indexed by the achieved patrol rank cast to int. With five entries, that rank must map to 0
	/// to 4, and the same holds for the dialog keys and m_rankImageList.
	/// </summary>
	private string[] m_patrolRankNameList = 
	{
		"STR_RANK_1",
		"STR_RANK_2",
		"STR_RANK_3",
		"STR_RANK_4",
		"STR_RANK_5"
	};
	private string[] m_patrolRankBuddyDialog =
	{
		"STR_RANK_1_DIALOG",
		"STR_RANK_2_DIALOG",
		"STR_RANK_3_DIALOG",
		"STR_RANK_4_DIALOG",
		"STR_RANK_5_DIALOG"
	};
	/// <summary>
	/// Set in Enter from the track playing at that moment, and replayed by Process once the tweens
	/// finish.
	/// </summary>
	private string m_InGameMusicID = string.Empty;
	/// <summary>
	/// The clip time plus the fade length. For example, a clip at 42.5 seconds stores 43.5 as the
	/// resume point.
	/// </summary>
	private float m_timeInGameMusicStopped;

	// screen data
	private bool m_isPatrol;
	private PatrolRank m_achievedPatrolRank;
	private PTTweenSequencer m_tweenSequencer;
	private ScoreDataResults m_results;
	/// <summary>
	/// Stays false until Process sees the screen Active and plays the sequence. Process only checks
	/// for the end of the sequence or a skip click once this is true.
	/// </summary>
	private bool m_startedTweenSequencer;

	public override void Enter()
	{
		base.Enter();
		bool isSpecialMission = GameData.GetInstance().GetSelectedChallenge().GetSpecialMissionType() != SpecialMissionType.None;

		m_isPatrol = GameData.GetInstance().GetSelectedChallenge().GetChallengeType() == EChallengeType.Patrol;
		m_results = ScoreData.GetInstance().GetResults();
		// The results object records whether the screen has been shown for these results. The
		// first entry clears the flag, so any later entry, such as coming back from another
		// screen, jumps straight to the end of the sequence.
		bool tweenImmediately = !m_results.m_firstTimeIntoResultsScreen;
		m_results.m_firstTimeIntoResultsScreen = false;
		// screen setup
		if (m_isPatrol)
		{
			// results screen
			m_patrolMedalPanel.SetActive(true);
			m_missionMedalPanel.SetActive(false);
			m_specialMedalPanel.SetActive(false);
			m_achievedPatrolRank = m_results.m_patrolRank;
			m_title.text = GameText.Get("STR_PATROL_COMPLETED");
			m_missionXPlabel.text = GameText.Get("STR_PATROL_XP_EARNED");

			m_restartButton.gameObject.SetActive( false );
			m_timeBonus.color = GetPatrolTimeBonusColor(m_results.m_patrolTimeBonusPercentage);
			// Only the patrol branch sets the rank sprite, buddy text and rank tweeners; the
			// mission panels never read m_achievedPatrolRank.
			m_rankImage.sprite = m_rankImageList[ (int)m_achievedPatrolRank ];
			m_rankBuddyMessage.text = GameText.Get(m_patrolRankBuddyDialog[(int)m_achievedPatrolRank]);
			// A fixed one-second total-score tween for patrols. Normal missions tie this duration
			// to the star count instead.
			m_totalScoreTweener.duration = 1;
			m_patrolRankTweener.Init( GameText.Get("STR_RANK"), string.Format( GameText.Get("STR_PATROL_RANK"), GameText.Get( m_patrolRankNameList[ (int)m_achievedPatrolRank ] ) ), m_achievedPatrolRank );
			m_patrolMedalTweener.Init( GameText.Get("STR_STAR"), GameText.Get("STR_PATROLMEDAL"), m_achievedPatrolRank );
		}
		else
		{
			if ( isSpecialMission )
			{
				// special mission results screen
				m_specialMedalPanel.SetActive(true);
				m_patrolMedalPanel.SetActive(false);
				m_missionMedalPanel.SetActive(false);
				
				m_title.text = GameText.Get("STR_MISSION_COMPLETED");
				m_missionXPlabel.text = GameText.Get("STR_MISSION_XP_EARNED");
				
				m_restartButton.gameObject.SetActive(true);
				m_timeBonus.color = m_timeBonusColors[1];

				m_specialMissionPic.texture = Resources.Load("SpecialMission_Overkill") as Texture2D;
			}
			else
			{
				// mission results screen
				m_specialMedalPanel.SetActive(false);
				m_patrolMedalPanel.SetActive(false);
				m_missionMedalPanel.SetActive(true);
				
				m_title.text = GameText.Get("STR_MISSION_COMPLETED");
				m_missionXPlabel.text = GameText.Get("STR_MISSION_XP_EARNED");
				
				m_restartButton.gameObject.SetActive(true);
				m_timeBonus.color = m_timeBonusColors[1];

				// work out medal tween duration
				float medalTweenDuration = Mathf.Clamp( m_results.m_starsWithFraction, 1.0f, 2.0f );
				// The star count with its fraction doubles as the tween duration, clamped to 1 to
				// 2 seconds. For example, 2.4 stars gives 2.0 seconds and 0.5 stars gives 1.0
				// second, and the total-score tween uses the same length.
				m_medalTweener.duration = medalTweenDuration;
				m_totalScoreTweener.duration = medalTweenDuration;

				m_medalTweener.Init( m_results.m_starsWithFraction );
			}
		}

		// Tweeners
		float healthPercent = ( m_results.m_numKills + m_results.m_numMisses == 0 ) ? 0 : (float)m_results.m_numKills / ( (float)m_results.m_numKills + (float)m_results.m_numMisses ) * 100;
		string strPercent = GameText.Get("STR_VALUE_PERCENTAGE_1DP");

		m_baseScoreTweener.Init( string.Format("{0:n0}", m_results.m_baseScore ), null );
		m_timeBonusTweener.Init( string.Format("{0:n0}", m_results.m_timeBonus ), ScoreData.FormatTimeString( m_results.m_timeElapsed, true, 0, false ) );
		m_healthBonusTweener.Init( string.Format("{0:n0}", m_results.m_healthBonus ), string.Format(strPercent,  m_results.m_healthBonusPercentage * 100.0f) );
		m_killsTweener.Init( string.Format("{0} / {1}", m_results.m_numKills, m_results.m_numKills + m_results.m_numMisses ), string.Format(strPercent, healthPercent) );
		m_totalScoreTweener.Init( m_results.m_totalScore );

		// XP tweeners
		ScoreDataResults results = ScoreData.GetInstance().GetResults();
		int missionXP = results.m_xpFromMission;
		int gainedXP = ScoreData.GetInstance().GetResults().m_xpEarned;
		// Kill XP is whatever part of the earned total did not come from the mission itself. For
		// example, 500 earned minus 300 mission XP gives 200.
		int killsXP = gainedXP - missionXP;

		m_missionXPTweener.Init( string.Format(GameText.Get("STR_XPVALUE"), missionXP), null );
		m_killXPTweener.Init( string.Format(GameText.Get("STR_XPVALUE"), killsXP), "" );
		m_totalXPTweener.Init( gainedXP );

		m_medalRewardTweener.Init( GameText.GetCurrencyString( ECurrencyType.Soft, m_results.m_softCurrencyReward), null );
		m_salvagedOreTweener.Init( GameText.GetCurrencyString( ECurrencyType.Soft, m_results.m_softCurrencySalvaged ), null );
		m_totalOreTweener.Init( m_results.m_softCurrencyReward + m_results.m_softCurrencySalvaged );

		m_boostSalvagedOre.Init( GameData.GetInstance().GetConsumables().IsCurrentlyActive( EConsumable.BoostCurrency ) );
		m_boostTotalXP.Init( GameData.GetInstance().GetConsumables().IsCurrentlyActive( EConsumable.BoostXP ) );

		// medal messages
		m_medalInfoTextCycler.ClearStrings();
		// One new star uses the singular string, and two or more use the formatted plural with the
		// count.
		if ( m_results.m_newStars > 0 )
		{
			if ( m_results.m_newStars == 1 )
			{
				m_medalInfoTextCycler.AddString( GameText.Get("STR_NEWSTAR") );
			}
			else
			{
				m_medalInfoTextCycler.AddString( string.Format( GameText.Get("STR_NEWSTARS"), m_results.m_newStars ) );
			}
		}

		// Picks the score for the next medal up: with 2 stars it shows the three-star score, and
		// with 0 or 1 stars the two-star score. At 3 stars or more, a message appears only when
		// there is a new high score.
		if ( m_results.m_stars < 3 ) // show a message for next medal up unless got gold
		{
			int nextMedalScore = 0;
			GameDataChallenge selectedChallenge = GameData.GetInstance().GetSelectedChallenge();
			if ( m_results.m_stars == 2 ) // we're going for gold
			{
				nextMedalScore = selectedChallenge.GetThreeStarScore();
			}
			else // going for silver/gold
			{
				nextMedalScore = selectedChallenge.GetTwoStarScore();
			}
			m_medalInfoTextCycler.AddString( GameText.Get("STR_NEXTMEDALAT") + string.Format(" {0:n0}", nextMedalScore ) );
		}
		else if ( m_results.m_newHighScore )
		{
			m_medalInfoTextCycler.AddString( GameText.Get("STR_NEWHIGHSCORE") );
		}

		// Music! Fade out the current track, remember where it stopped, play the success sound.
		m_timeInGameMusicStopped = PTMusic.GetInstance().GetCurrentClipTime() + c_TimeToFadeOutGameMusic;
		m_InGameMusicID = PTMusic.GetInstance().GetCurrentClipMusicID();
		// Stops the track with the fade time. Process restarts it later from
		// m_timeInGameMusicStopped.
		PTMusic.GetInstance().StopCurrentMusic( c_TimeToFadeOutGameMusic );
		PTAudio.GetInstance().Play( "MissionSuccess", transform.position, false );

		//tweening sequence
		m_tweenSequencer = isSpecialMission ? m_SpecialTweenSequencer : (m_isPatrol ? m_PatrolTweenSequencer : m_MissionTweenSequencer);
		m_tweenSequencer.Reset();

		// If we've been here before, just skip straight to the end of the sequence.
		if (tweenImmediately)
		{
			// Marks the sequence as started so Process will not Play it again. Skip moves straight
			// to the end, and the next Process call then finds it idle and enables the buttons.
			m_startedTweenSequencer = true;
			m_tweenSequencer.Skip(); // don't play the audio but skip
		}
		else
		{
			// Both buttons stay disabled until Process sees the sequence finish, which keeps the
			// player from leaving mid-animation.
			m_startedTweenSequencer = false;
			m_restartButton.SetInteractable(false);
			m_continueButton.SetInteractable(false);
		}
		return;
	}

	public override void Exit()
	{
		base.Exit();
		m_specialMissionPic.texture = null;
	}

	/// <summary>
	/// Runs each frame and handles three things: the end or skip of the tween sequence, the
	/// one-time review prompt, and the first Play plus the currency bar lock.
	/// </summary>
	public override void Process(float fTimeStep)
	{
		base.Process(fTimeStep);
		// wait for tweens before any more accessibility
		if ( m_tweenSequencer != null && m_startedTweenSequencer ) // restart timer after, first frame stuff is all meaningless
		{
			// The continue button's disabled state works as a one-shot guard. The branch runs
			// once, enabling both buttons and resuming the in-game music from its stored point,
			// because after that the button reads as interactable.
			if ( !m_tweenSequencer.IsTweening() )
			{
				if ( !m_continueButton.IsInteractable() )
				{
					m_continueButton.SetInteractable(true);
					m_restartButton.SetInteractable(true);
					PTMusic.GetInstance().PlayMusic( m_InGameMusicID, true, 1.0f, 1.0f, m_timeInGameMusicStopped, true, 1.0f );
				}
			}
			else if ( !m_continueButton.IsInteractable() && PTMouse.GetButtonUp( 0 ) )
			{
				// Releasing mouse button 0 while the sequence is still tweening jumps it to the
				// end.
				m_tweenSequencer.Skip();
			}
		}

		// Clearing the flag on the results object before showing the dialog means it appears only
		// once for these results.
		if (m_restartButton.IsInteractable() && m_results.m_showReviewGameDialog)
		{
			m_results.m_showReviewGameDialog = false;
			PTRating.ShowRatingDialog(1f);
		}

		if (m_eScreenState == PTUIScreenState.Active)
		{
			if (!m_startedTweenSequencer)
			{
				// Setting the flag before Play means the sequence starts only on the first Active
				// frame, and the currency bar stays locked for the whole animation.
				m_startedTweenSequencer = true;
				m_tweenSequencer.Play( true );
				// Lock the currency bar
				UICurrencyBar.GetInstance().LockDisplay( true, true, false );
			}

			// Runs on every Active frame once the sequence is idle, so the bar stays unlocked
			// after that.
			if (m_tweenSequencer != null && !m_tweenSequencer.IsTweening())
			{
				// once tweening has finished, unlock it
				UICurrencyBar.GetInstance().LockDisplay( false, false, false );
			}
		}
	}

	public void RestartButtonPressed()
	{
		// integrity check before we restart
		GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
		// Passes RestartMission as the callback, so the restart runs through the player-data
		// integrity check rather than directly.
		playerData.DoIntegrityCheckForMissionStart( RestartMission );
	}

	public void RestartMission() 
	{
		Game.GetInstance().ExitUI( EExitUIType.Restart );
		OnExitScreen();
	}

	public void ContinueButtonPressed()
	{
		// Leaves to the front end and starts the front-end music track from time zero.
		Game.GetInstance().ExitUI( EExitUIType.ExitToFE );
		PTMusic.GetInstance().PlayMusic( c_FEMusicID, true, 1.0f, 1.0f, 0.0f, true, 1.0f );
		OnExitScreen();
	}

	public void OnExitScreen()
	{
		// Both the Restart and Continue paths end here, turning off the low-pass filter on music
		// and on sound effects.
		PTMusic.GetInstance().DisableLowPassFilter();
		PTAudio.GetInstance().DisableLowPassFilter();
	}

    /// <summary>
    /// Walks the configured thresholds from index 4 down to 1. Below index 4 or index 3 it uses the
    /// third colour, below index 2 the second colour, and otherwise the first. This needs at least
    /// five thresholds and three colours.
    /// </summary>
    private Color GetPatrolTimeBonusColor(float patrolTimeBonusPercentage)
    {
        List<float> patrolBonusTimeDiffPercentage = CoreValues.Get().Patrols.BonusTimeDiffPercentage;
        Color color = m_timeBonusColors[0];

        if (patrolTimeBonusPercentage < patrolBonusTimeDiffPercentage[4])
        {
            color = m_timeBonusColors[2];
        }
        else if (patrolTimeBonusPercentage < patrolBonusTimeDiffPercentage[3])
        {
            color = m_timeBonusColors[2];
        }
        else if (patrolTimeBonusPercentage < patrolBonusTimeDiffPercentage[2])
        {
            color = m_timeBonusColors[1];
        }
        else if (patrolTimeBonusPercentage < patrolBonusTimeDiffPercentage[1])
        {
            color = m_timeBonusColors[0];
        }
        else
        {
			color = m_timeBonusColors[0];
        }

        return color;
    }
}
