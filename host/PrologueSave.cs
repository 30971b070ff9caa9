// The start's save with the prologue done: written through the game's own save code, for the start's --prologue-done and the tests.
using UnityEngine;

/// <summary>A save whose prologue is done, as a player has it after the first mission.</summary>
public static class PrologueSave
{
	/// <summary>
	/// Scores the prologue's story challenge as a finished mission does, names the knight if a name is given, and
	/// saves; the game writes its save file on its next frame, which this runs.
	/// </summary>
	public static void Write(string knightName)
	{
		GameData game = GameData.GetInstance();
		game.GetLevelByID("FD01").GetChallenge("Story").UpdateHighScore(1, 1);
		if (knightName != null)
		{
			game.GetPlayerData().SetKnightName(knightName);
			game.GetPlayerData().SetDoneNameEntry();
		}
		game.SaveGameNow();
		new GameObject("PTGameUpdate").AddComponent<PTGameUpdate>();
		EngineLoop.Step();
	}
}
