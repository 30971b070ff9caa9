using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The multiplayer event's jobs as a player meets them, from Home of the start's front end with the server's replies
/// handed to the game's own handlers: opponents shown and one chosen (one whose knight the game cannot read comes without it), Deploy into the first match's level, the
/// match against the opponent's knight to its results, a later match's challenge picked at random; and the token
/// collections: the event's token count on EventDetails and the Styrix collection's dialog.
/// </summary>
[Collection("Engine")]
public class JobsMultiplayerTests : IDisposable
{
	public JobsMultiplayerTests()
	{
		GameStart.FreshSave("jobs-multiplayer-tests");
	}

	public void Dispose()
	{
		GameStart.Restart();
	}

	/// <summary>A player past the campaign (multiplayer opens with HB02), at Home, with the server's replies received.</summary>
	private static GameData HomeWithServerAnswers()
	{
		GameData game = GameStart.NewGame();
		foreach (string level in new[] { "FD01", "RS01", "RS02", "RS03", "HB01", "HB02" })
		{
			game.GetLevelByID(level).GetChallenge("Story").UpdateHighScore(1, 1);
		}
		game.GetPlayerData().SetDoneNameEntry();
		GameStart.FrontEnd();
		FrontEndTests.ReceiveServerAnswers(game);
		return game;
	}

	/// <summary>
	/// The event's opponent screen, which its details screen opens (offline, the details screen goes back home at
	/// once, so the screen is entered by name from Home).
	/// </summary>
	private static UIScreen_Multiplayer_SelectOpponent SelectOpponentScreen()
	{
		PTUIScreenManager.ActivateScreen("Multiplayer_SelectOpponent");
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("Multiplayer_SelectOpponent"), 300));
		return (UIScreen_Multiplayer_SelectOpponent)PTUIScreenManager.GetInstance().GetCurrentScreen();
	}

	/// <summary>
	/// Chooses the opponent's card once the lift has brought up the first (the lift's animation tells the screen when it
	/// has closed and opened again), and deploys into the match's level.
	/// </summary>
	private static MultiplayerOpponentData Deploy(UIScreen_Multiplayer_SelectOpponent screen, int opponent)
	{
		PTAnimationFinishedEvent lift = FrontEnd.GetInstance().GetNPCKnightLiftAnimator().GetComponent<PTAnimationFinishedEvent>();
		lift.AnimationFinished(2);
		screen.SelectOpponent(opponent);
		lift.AnimationFinished(1);
		lift.AnimationFinished(2);
		MultiplayerOpponentData chosen = GameStart.GetField<MultiplayerOpponentDataView[]>(screen, "m_opponentViews")[opponent].GetOpponentData();
		Assert.Same(chosen.GetOpponentKnightState(), WargearManagers.Get(KnightInstance.Opponent).GetKnightState());
		screen.OnDeployBtnPressed();
		Assert.True(EngineLoop.RunUntil(() => Game.GetInstance() != null && Game.GetInstance().GetState() == Game.EState.Active, 900));
		return chosen;
	}

	[Fact]
	public void TwoOpponentsAreShownOneIsChosenAndDeployLoadsTheFirstMatchWithTheTutorialChallenge()
	{
		GameData game = HomeWithServerAnswers();
		List<string> errors = GameStart.LoggedErrors();
		UIScreen_Multiplayer_SelectOpponent screen = SelectOpponentScreen();
		MultiplayerOpponentDataView[] cards = GameStart.GetField<MultiplayerOpponentDataView[]>(screen, "m_opponentViews");
		Assert.Equal(new[] { "Sir Kay", "Sir Bors" }, cards.Skip(1).Select(card => GameStart.GetField<DrateLinMeshPro>(card, "m_displayNameField").text));

		MultiplayerOpponentData chosen = Deploy(screen, 2);

		Assert.Equal("Sir Bors", chosen.KnightName);
		Assert.Same(chosen, game.GetMultiplayerData().GetCurrentOpponent());
		Assert.Equal("MP01", game.GetSelectedLevel().GetID());
		Assert.Equal("V1_Tutorial", game.GetSelectedChallenge().GetID());
		Assert.Equal("RS - V1_Tutorial", UnityEngine.Object.FindObjectOfType<GameplayRoot>().gameObject.scene.name);
		Assert.True(errors.Count == 0, string.Join("; ", errors));
	}

	/// <summary>A game reset onto the shipped data (as GameStart resets a game already started) takes its multiplayer event from the next refresh of the events.</summary>
	[Fact]
	public void AfterAResetTheEventsRefreshGivesTheMultiplayerEvent()
	{
		GameStart.NewGame();
		GameData game = HomeWithServerAnswers();

		Assert.NotNull(game.GetMultiplayerData().GetMultiplayerPeriodicChallenge());
		Assert.Same(game.GetPeriodicChallengeCollection().GetChallengeByID("Multiplayer"), game.GetMultiplayerData().GetMultiplayerPeriodicChallenge());
	}

	[Fact]
	public void AnOpponentWhoseKnightHasAnUnknownModelComesWithoutHisKnightAndTheRestAreListed()
	{
		GameData game = GameStart.NewGame();
		Dictionary<string, object> answer = (Dictionary<string, object>)FrontEndTests.ServerAnswers()["GetMultiplayerOpponentList"];
		List<object> opponents = (List<object>)((Dictionary<string, object>)answer["scriptData"])["OpponentList"];
		string knight = game.GetMainKnightState().SerialiseAsBase64EncodedXML();
		foreach (Dictionary<string, object> opponent in opponents)
		{
			opponent["knightState"] = knight;
		}
		// The first opponent's knight model is one this game does not know.
		string xml = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(knight));
		Assert.Contains("knightModelMesh=\"ImperialKnight\"", xml);
		((Dictionary<string, object>)opponents[0])["knightState"] = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(xml.Replace("knightModelMesh=\"ImperialKnight\"", "knightModelMesh=\"Unknown\"")));

		List<MultiplayerOpponentData> received = null;
		GSManager.Init(null, null, null, null, null, null);
		FrontEndTests.Answer("OnMultiplayerOppenentListReceived", "m_onMultiplayerOpponentListReceived", answer, (Action<List<MultiplayerOpponentData>>)(list => received = list));

		Assert.Equal(new[] { "Bors", "Kay", "Lamorak" }, received.Select(opponent => opponent.GSPlayerID));
		Assert.Null(received[0].GetOpponentKnightState());
		Assert.NotNull(received[1].GetOpponentKnightState());
	}

	[Fact]
	public void MatchAgainstTheOpponentsKnightEndsOnTheResultsScreenWithTheRankPointsApplied()
	{
		GameData game = HomeWithServerAnswers();
		List<string> errors = GameStart.LoggedErrors();
		MultiplayerOpponentData opponent = Deploy(SelectOpponentScreen(), 2);
		Player player = Game.GetInstance().GetPlayer();
		NPCKnight npcKnight = Game.GetInstance().GetNPCKnight();
		Assert.Equal(opponent.KnightName, npcKnight.DisplayName);
		int medals = game.GetPlayerData().GetCurrency(ECurrencyType.ValourMedal);

		// The opponent's knight shoots the player's down; the loss is reported and the server answers with the rank points.
		while (player.GetHP() > 0)
		{
			player.OnAttacked(new AttackInfo(AttackType.Normal, AttackSource.NPCKnight, player.GetInitialHP()) { SourceFaction = npcKnight.Faction });
		}
		Assert.True(EngineLoop.RunUntil(() => Game.GetInstance().GetState() == Game.EState.Results, 300));
		FrontEndTests.Answer("OnMultiplayerRankPointsChangesReceived", "m_onMultiplayerRankPointsChangesReceived", FrontEndTests.ServerAnswers()["StopMultiplayerMatch"],
			Delegate.CreateDelegate(typeof(Action<MultiplayerRankPointsChangeData, string>), game.GetMultiplayerData(), "OnNewPlayerRankDataAvailable"));
		Assert.True(EngineLoop.RunUntil(() => GameStart.IsActive("MultiplayerResultsScreen"), 300));

		PTUIScreen results = PTUIScreenManager.GetInstance().GetCurrentScreen();
		Assert.Equal(1, game.GetStatTracker().GetValue("MultiplayerBattlesLost"));
		Assert.Equal("-8", GameStart.GetField<DrateLinMeshPro>(results, "m_rankPointsChangeValue").text);
		Assert.Equal("112", GameStart.GetField<DrateLinMeshPro>(results, "m_rankPointsTotal").text);
		Assert.Equal(medals + 3, game.GetPlayerData().GetCurrency(ECurrencyType.ValourMedal));
		Assert.True(errors.Count == 0, string.Join("; ", errors));
	}

	/// <summary>
	/// Tapping the opponent's knight asks the back end for the knight's profile; offline, its session with the server
	/// was never made, so no profile comes and the player stays on the opponent screen.
	/// </summary>
	[Fact]
	public void TappingTheOpponentsKnightWhileTheBackEndIsOffStaysOnTheOpponentScreen()
	{
		HomeWithServerAnswers();
		List<string> errors = GameStart.LoggedErrors();
		UIScreen_Multiplayer_SelectOpponent screen = SelectOpponentScreen();
		FrontEnd.GetInstance().GetNPCKnightLiftAnimator().GetComponent<PTAnimationFinishedEvent>().AnimationFinished(2);

		screen.OnTapOnOpponentKnight();
		EngineLoop.Run(30);

		Assert.True(GameStart.IsActive("Multiplayer_SelectOpponent"));
		Assert.True(errors.Count == 0, string.Join("; ", errors));
	}

	[Fact]
	public void SecondMatchPicksItsChallengeAtRandomAmongTheEventsGameplays()
	{
		GameData game = HomeWithServerAnswers();
		// The first battle, the tutorial, has been fought.
		game.GetTutorials().MultiplayerTutorial_FirstBattleCount = 1;
		List<string> errors = GameStart.LoggedErrors();

		Deploy(SelectOpponentScreen(), 1);

		Assert.Equal("V1_Duel", game.GetSelectedChallenge().GetID());
		Assert.Equal("RS - V1_Duel", UnityEngine.Object.FindObjectOfType<GameplayRoot>().gameObject.scene.name);
		Assert.True(errors.Count == 0, string.Join("; ", errors));
	}

	[Fact]
	public void EventDetailsShowsTheTokenCollectionsCount()
	{
		GameData game = HomeWithServerAnswers();
		// A player who has claimed a valour chest, with two of the event's tokens won.
		game.GetPlayerData().HasClaimedAValorChest = true;
		PTCollectablesManager.Instance.OnCollectTokens(PTCollectablesManager.KnownTokenTypes.ChaosKnight.ToString(), 2);
		List<string> errors = GameStart.LoggedErrors();

		((UIScreen_Home)PTUIScreenManager.GetInstance().GetCurrentScreen()).OnMultiplayerBtnPressed();
		Assert.True(EngineLoop.RunUntil(() => PTUIScreenManager.GetInstance().GetCurrentScreen().GetName() == "EventDetails", 300));

		PTUIScreen details = PTUIScreenManager.GetInstance().GetCurrentScreen();
		PTCollectableCounter counter = GameStart.GetField<PTCollectableCounter>(details, "m_tokens_counterWidget");
		Assert.True(counter.gameObject.activeSelf);
		Assert.Equal("2/15", GameStart.GetField<TMPro.TextMeshProUGUI>(counter, "m_countText").text);
		Assert.True(GameStart.GetField<GameObject>(details, "m_tokens_valorTooltip_root").activeSelf);
		Assert.True(errors.Count == 0, string.Join("; ", errors));
	}

	[Fact]
	public void StyrixCollectionsDialogOpensOnHomeWhenItsTokensAreCollected()
	{
		GameData game = GameStart.NewGame();
		game.GetLevelByID("FD01").GetChallenge("Story").UpdateHighScore(1, 1);
		game.GetPlayerData().SetDoneNameEntry();
		List<string> errors = GameStart.LoggedErrors();
		// The twelve tokens of the collection, as the rewards that hold them give them when opened.
		PTCollectablesManager.Instance.OnCollectTokens(PTCollectablesManager.KnownTokenTypes.QuestorisKnight_S.ToString(), 12);

		GameStart.FrontEnd();

		Assert.True(EngineLoop.RunUntil(() => PTUIDialogManager.GetActiveDialog() != null, 300));
		Assert.Equal("UIDialog_CollectionEvent_Styrix", PTUIDialogManager.GetActiveDialog().name);
		Assert.True(game.GetUnlockDefs().GetUnlockDef("premiumlivery_47").m_isUnlocked);
		Assert.True(errors.Count == 0, string.Join("; ", errors));
	}
}
