/*
 * Decides on entry whether a named tutorial should run. It compares a saved per-tutorial show
 * count from the game data against an inspector limit. The stage succeeds if the tutorial should
 * be shown and fails otherwise, so the outcome is settled inside OnEnter. Process then only
 * reports whether the stage has completed.
 */
using UnityEngine;

public class BaseTutorial_CheckIfNeedToStartTutorial : PTTutorialStage
{
	[SerializeField]
	string m_tutorialName = string.Empty;
	
	[SerializeField]
	private int m_amountOfTimesShowTutorial = 1;

	public override void OnEnter()
	{
		base.OnEnter();

		bool showTutorial = GetShowTutorial(m_tutorialName);

		if (showTutorial)
		{
			OnSucceeded();
		}
		else
		{
			OnFailed();
		}
	}

	/// <summary>
	/// No per-frame work is needed, because OnEnter has already succeeded or failed the stage.
	/// </summary>
	public override bool Process (float fTimeStep)
	{
		return GetStageIsCompleted();
	}
	
	public override void OnExit ()
	{
		base.OnExit ();
	}

	private bool GetShowTutorial(string tutorialName)
	{
        GameDataTutorials gameData = GameData.GetInstance().GetTutorials();

		bool showTutorial = false;
		// Each name reads its own counter, so showing one tutorial does not use up the limit of
		// another.
		switch( tutorialName )
		{
            case "MeleeTutorial_MeleeBarInteraction":
                showTutorial = gameData.MeleeTutorial_MeleeBarInteractionHintShowCount < m_amountOfTimesShowTutorial;
                break;

            case "MeleeTutorial_FD01":
                showTutorial = gameData.MeleeTutorial_BaseHitShowCount < m_amountOfTimesShowTutorial;
                break;

            case "MeleeTutorial_RS01A":
                showTutorial = gameData.MeleeTutorial_SecondBaseHitShowCount < m_amountOfTimesShowTutorial;
                break;

			case "MeleeTutorial_EnemyInitiated":
				showTutorial = gameData.MeleeTutorial_EnemyInitiatedShowCount < m_amountOfTimesShowTutorial;
				break;
			
			// These weapon tutorials are fixed to never show, whatever their count or the
			// configured limit.
			case "StubberTutorial":
				showTutorial = false;
				break;

			case "BattleCannonTutorial":
				showTutorial = false;
				break;

			case "CarapaceWeaponTutorial":
				showTutorial = false;
				break;

			case "MeltaGunTutorial":
                showTutorial = gameData.WeaponTutorial_MeltaGunHintShowCount < m_amountOfTimesShowTutorial;
				break;

			case "ThermalCanonTutorial":
                showTutorial = gameData.WeaponTutorial_ThermalCannonHintShowCount < m_amountOfTimesShowTutorial;
				break;

            case "GatlingCanonTutorial":
                showTutorial = gameData.WeaponTutorial_GatlingCannonHintShowCount < m_amountOfTimesShowTutorial;
                break;

            case "RS02_ShieldBlockTutorial":
                showTutorial = gameData.ShieldTutorial_RS02ShowCount < m_amountOfTimesShowTutorial;
                break;

			case "MultiplayerTutorial_FirstBattle":
				showTutorial = gameData.MultiplayerTutorial_FirstBattleCount < m_amountOfTimesShowTutorial;
				break;

			// Unrecognised names, including the empty default, are treated as never to be shown.
			default:
				showTutorial = false;
				break;
		}

		return showTutorial;
	}
}
