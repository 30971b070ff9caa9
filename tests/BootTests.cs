using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The start: the game from its first scene (the host's scene table) to the ends of its boot, with
/// the player's data loaded from the save: a fresh save goes to the prologue's level, a save whose prologue is done
/// to the front end's Home screen, or to name entry while the knight has no name.
/// </summary>
[Collection("Engine")]
public class BootTests : IDisposable
{
	private const int k_maxFrames = 600;

	private readonly List<string> m_loadedScenes = new List<string>();

	public BootTests()
	{
		GameStart.FreshSave("boot-tests");
	}

	public void Dispose()
	{
		GameStart.Restart();
	}

	/// <summary>Starts the game from its first scene, noting each scene loaded, and runs frames until the end is reached.</summary>
	private void Boot(Func<bool> end)
	{
		SceneManager.sceneLoaded += (scene, mode) => m_loadedScenes.Add(scene.name);
		Assert.True(GameStart.Boot(end, k_maxFrames));
	}

	/// <summary>A save whose prologue is done, written through the game's own save code; then the app stops.</summary>
	private static void SavePrologueDone(string knightName)
	{
		PrologueSave.Write(knightName);
		GameStart.Restart();
	}

	[Fact]
	public void AFreshSaveBootsThroughTheLoadingScreenIntoThePrologueLevel()
	{
		Boot(() => Game.GetInstance() != null);

		GameData game = GameData.GetInstance();
		Assert.False(game.IsPrologueDone());
		Assert.True(game.IsPrologueActive());
		Assert.Equal("FD01", game.GetSelectedLevel().GetID());
		Assert.Equal("Story", game.GetSelectedChallenge().GetID());
		Assert.Equal(new[] { Scenes.First, "BootScene", "Global" }, m_loadedScenes.GetRange(0, 3));
		Assert.Equal(new[] { Global.SCENE_LOADING_SCREEN, "FD" }, m_loadedScenes.GetRange(m_loadedScenes.Count - 2, 2));
		Assert.DoesNotContain(Global.SCENE_FRONT_END, m_loadedScenes);
		Assert.Equal("FD", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void ASaveWithThePrologueDoneAndANamedKnightBootsToTheHomeScreen()
	{
		SavePrologueDone("Valerian");

		Boot(() => GameStart.IsActive(PTUIScreenManager.HOME_SCREEN_ID));

		Assert.True(GameData.GetInstance().IsPrologueDone());
		Assert.Equal("Valerian", GameData.GetInstance().GetPlayerData().GetKnightName());
		Assert.Contains(Global.SCENE_FRONT_END, m_loadedScenes);
		Assert.DoesNotContain("FD", m_loadedScenes);
		Assert.NotNull(FrontEnd.GetInstance());
	}

	[Fact]
	public void ASaveWithThePrologueDoneButNoKnightNameBootsToNameEntry()
	{
		SavePrologueDone(null);

		Boot(() => GameStart.IsActive("EnterName"));

		Assert.True(GameData.GetInstance().IsPrologueDone());
		Assert.False(GameData.GetInstance().GetPlayerData().GetDoneNameEntry());
		Assert.Contains("UIScreenGroup_EnterName", m_loadedScenes);
	}
}
