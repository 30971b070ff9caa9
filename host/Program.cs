// The start: does the engine player's part, loading the game's first scene and running its frames.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts the game as the player does: registers the scenes (<see cref="Scenes"/>), loads the first one and runs
/// frames, printing each scene load, each state the boot passes and each screen that becomes current (the game's
/// own log goes to the output as well). It stops a second after the boot has reached one of its ends, the
/// prologue's level or the front end's first screen, or after a minute of frames.
/// Arguments: --data FOLDER keeps the saves there (else in the device's storage); --prologue-done first saves a
/// game whose prologue is done (with --knight NAME, and the knight named), through the game's own save code, and
/// loads it back.
/// </summary>
public static class Program
{
	private const int k_maxFrames = 1800;
	private const int k_framesAfterEnd = 30;

	public static int Main(string[] args)
	{
		int data = Array.IndexOf(args, "--data");
		if (data >= 0 && data + 1 < args.Length)
		{
			Application.SetPersistentDataPath(args[data + 1]);
		}
		int knight = Array.IndexOf(args, "--knight");
		if (Array.IndexOf(args, "--prologue-done") >= 0)
		{
			SavePrologueDone(knight >= 0 && knight + 1 < args.Length ? args[knight + 1] : null);
		}

		Scenes.Register();
		SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("[host] frame " + Time.frameCount + ": scene loaded: " + scene.name + " (" + mode + ")");
		FieldInfo bootState = typeof(BootScene).GetField("m_eState", BindingFlags.Instance | BindingFlags.NonPublic);
		string lastState = null;
		string lastScreen = null;
		int endFrame = -1;

		Console.WriteLine("[host] saves in " + Application.persistentDataPath);
		EngineLoop.LoadFirstScene(Scenes.First);
		for (int frame = 0; frame < k_maxFrames && !EngineLoop.QuitRequested; frame++)
		{
			EngineLoop.Step();

			string state = BootScene.GetInstance() != null ? bootState.GetValue(BootScene.GetInstance()).ToString() : null;
			if (state != null && state != lastState)
			{
				Console.WriteLine("[host] frame " + Time.frameCount + ": boot state: " + state);
			}
			lastState = state;

			PTUIScreenManager manager = UnityEngine.Object.FindObjectOfType<PTUIScreenManager>();
			PTUIScreen current = manager != null ? manager.GetCurrentScreen() : null;
			string screen = current != null ? current.GetName() : null;
			if (screen != null && screen != lastScreen)
			{
				Console.WriteLine("[host] frame " + Time.frameCount + ": screen activated: " + screen);
			}
			lastScreen = screen;

			if (endFrame < 0 && (Game.GetInstance() != null || (current != null && current.GetState() == PTUIScreenState.Active)))
			{
				endFrame = frame;
				Console.WriteLine("[host] frame " + Time.frameCount + ": reached " + (Game.GetInstance() != null
					? "the level " + GameData.GetInstance().GetSelectedLevel().GetID() + " (" + GameData.GetInstance().GetSelectedChallenge().GetID() + ")"
					: "the " + screen + " screen"));
			}
			if (endFrame >= 0 && frame - endFrame >= k_framesAfterEnd)
			{
				return 0;
			}
		}
		Console.WriteLine(EngineLoop.QuitRequested ? "[host] the game quit" : "[host] no end reached after " + k_maxFrames + " frames");
		return 1;
	}

	/// <summary>
	/// Saves a game whose prologue is done (<see cref="PrologueSave"/>), then drops the game's data and loads it
	/// back from that file.
	/// </summary>
	private static void SavePrologueDone(string knightName)
	{
		PrologueSave.Write(knightName);
		GameData game = GameData.GetInstance();
		EngineLoop.Reset();
		game.ResetToDefaults();
		game.LoadGame();
		Console.WriteLine("[host] saved a game with the prologue done, loaded back: " + game.IsPrologueDone());
	}
}
