using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The start of issue 10: the game from its first scene (the host's scene table) to the ends of its boot, with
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
		Restart();
		Application.SetPersistentDataPath(Path.Combine(Path.GetTempPath(), "boot-tests-" + Guid.NewGuid().ToString("N")));
	}

	public void Dispose()
	{
		Restart();
	}

	/// <summary>
	/// What a new start of the app begins from: no scene and no screen, and no game data in memory (the game keeps
	/// it in a static that it never drops).
	/// </summary>
	private static void Restart()
	{
		PTUIScreenManager.UnloadScreenGroups(0);
		EngineLoop.Reset();
		typeof(GameData).GetField("s_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	/// <summary>Starts the game from its first scene and runs frames until the end is reached.</summary>
	private void Boot(Func<bool> end)
	{
		Scenes.Register();
		SceneManager.sceneLoaded += (scene, mode) => m_loadedScenes.Add(scene.name);
		EngineLoop.LoadFirstScene(Scenes.First);
		Assert.True(EngineLoop.RunUntil(end, k_maxFrames));
	}

	/// <summary>The screen manager's current screen has this name and has finished entering.</summary>
	private static bool IsActive(string screenName)
	{
		PTUIScreenManager manager = UnityEngine.Object.FindObjectOfType<PTUIScreenManager>();
		PTUIScreen current = manager != null ? manager.GetCurrentScreen() : null;
		return current != null && current.GetName() == screenName && current.GetState() == PTUIScreenState.Active;
	}

	/// <summary>
	/// Completes the prologue as a finished mission scores it, names the knight if a name is given, and saves
	/// through the game's own save code; the game writes the file on its next frame. Then the app stops.
	/// </summary>
	private static void SavePrologueDone(string knightName)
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
		Restart();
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

		Boot(() => IsActive(PTUIScreenManager.HOME_SCREEN_ID));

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

		Boot(() => IsActive("EnterName"));

		Assert.True(GameData.GetInstance().IsPrologueDone());
		Assert.False(GameData.GetInstance().GetPlayerData().GetDoneNameEntry());
		Assert.Contains("UIScreenGroup_EnterName", m_loadedScenes);
	}
}
