/*
 * Raises the saved show counter of each tutorial whose flag is ticked, requests a save and
 * succeeds inside OnEnter. The flags are independent, so ticking several raises several counters
 * in one pass. With none ticked it still requests a save.
 */
using UnityEngine;

public class BaseTutorial_IncrementTutorialShowCount : PTTutorialStage
{
	//Unity //////////////////////////////////////////////////////////////////////////////////
	[SerializeField]
	bool MeleeTutorial_RS01A;
	[SerializeField]
	bool MeleeTutorial_Enemy_Initiated;
	[SerializeField]
	bool MultiplayerTutorial_FirstBattle;
	//Inherited //////////////////////////////////////////////////////////////////////////////
	public override void OnEnter()
	{
		base.OnEnter();
		GameDataTutorials tutorials = GameData.GetInstance().GetTutorials();
		if (MeleeTutorial_RS01A)
		{
			tutorials.MeleeTutorial_SecondBaseHitShowCount++;
		}
		if (MeleeTutorial_Enemy_Initiated)
		{
			tutorials.MeleeTutorial_EnemyInitiatedShowCount++;
		}
		if(MultiplayerTutorial_FirstBattle)
		{
			tutorials.MultiplayerTutorial_FirstBattleCount++;
		}
		GameData.GetInstance().RequestSaveGame();
		OnSucceeded();
	}
}
