using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The gameplay classes: attackable units, key events, objectives, level actions, the
/// camera manager and patrols.
/// </summary>
[Collection("Engine")]
public class GameplayTests
{
	/// <summary>
	/// A level action that notes when it runs.
	/// </summary>
	private class NoteAction : LevelAction
	{
		/// <summary>
		/// Returning true from Process ends the action after one call, so each note is added only
		/// once.
		/// </summary>
		private List<string> m_Notes;
		private string m_Note;

		public NoteAction(List<string> notes, string note)
		{
			m_Notes = notes;
			m_Note = note;
		}

		protected override bool Process(float fTimeStep)
		{
			m_Notes.Add(m_Note);
			return true;
		}
	}

	/// <summary>
	/// A clean engine and a started level: a new game on the shipped data, scoring, and the audio
	/// and unit highlight managers that a kill reports to.
	/// </summary>
	private static void ResetLevel()
	{
		GameStart.FreshSave("gameplay-tests");
		// The managers are cleared before the new game so units and objectives from an earlier
		// test do not count here.
		AttackableObjectManager.Reset();
		ObjectiveManager.GetInstance().Reset(false);
		GameStart.NewGame();
		// Starts scoring for the level, which a kill reports to.
		ScoreData.GetInstance().OnLevelStarted();
		new GameObject("Audio").AddComponent<PTAudio>();
		GameObject highlights = new GameObject("Highlights");
		highlights.AddComponent<UnitHighlightManager>();
		// Its drawing needs a running mission; the kill only unregisters from it.
		highlights.SetActive(false);
	}

	private static KeyEventListener AddListener(string listenerID, KeyEvent keyEvent)
	{
		KeyEventListener listener = new GameObject("Listener").AddComponent<KeyEventListener>();
		listener.m_ListenerID = listenerID;
		// Registered again under its ID, which a scene would have set before Awake.
		KeyEventManager.GetInstance().RegisterListener(listener);
		// Each key event is added after the listener is registered under its ID.
		listener.m_KeyEventList.GetKeyEvents().Add(keyEvent);
		return listener;
	}

	private static KeyEvent_UnitDestroyed UnitDestroyedEvent(string eventID, string unitID)
	{
		KeyEvent_UnitDestroyed keyEvent = new KeyEvent_UnitDestroyed();
		keyEvent.m_RefID = eventID;
		keyEvent.UnitID = unitID;
		return keyEvent;
	}

	private static AttackableObject AddUnit(string unitID)
	{
		AttackableObject unit = new GameObject("Unit").AddComponent<AttackableObject>();
		unit.UnitID = unitID;
		return unit;
	}

	private static AttackInfo EnemyShot(float fDamage)
	{
		AttackInfo atk = new AttackInfo(AttackType.Normal, AttackSource.Enemy, fDamage);
		// An enemy shot from the DarkAngel faction.
		atk.SourceFaction = FactionType.DarkAngel;
		return atk;
	}

	[Fact]
	public void AttackTakesHealthAndKillRaisesTheKeyEventThatCompletesTheObjective()
	{
		ResetLevel();
		AddListener("Level", UnitDestroyedEvent("GateDown", "Gate"));
		Objective objective = new GameObject("Objective").AddComponent<Objective>();
		objective.KeyEventListenerID = "Level";
		objective.CompleteKeyEventID = "GateDown";
		AttackableObject gate = AddUnit("Gate");
		// One frame lets the listener, objective and unit register before the first attack.
		EngineLoop.Step();

		// A quarter of the initial HP leaves 75%.
		gate.OnAttacked(EnemyShot(gate.GetInitialHP() * 0.25f));
		EngineLoop.Step();

		Assert.Equal(gate.GetInitialHP() * 0.75f, gate.GetHP(), 3);
		Assert.Equal(EObjectiveState.Active, objective.GetState());

		// Full initial HP kills the gate even from 75%.
		gate.OnAttacked(EnemyShot(gate.GetInitialHP()));
		// The kill raises GateDown, and the objective completes on the next frame.
		EngineLoop.Step();

		Assert.True(gate.IsDead());
		Assert.Equal(EObjectiveState.Success, objective.GetState());
	}

	[Fact]
	public void KillObjectiveCountsKillsOfItsUnitsOnlyAndFailsTheRestAtLevelEnd()
	{
		ResetLevel();
		Objective kills = new GameObject("Kills").AddComponent<Objective>();
		kills.UnitID = "Boy";
		kills.KillCount = 2;
		Objective protect = new GameObject("Protect").AddComponent<Objective>();
		protect.UnitID = "Ally";
		protect.Protect = true;
		Objective unfinished = new GameObject("Unfinished").AddComponent<Objective>();
		unfinished.UnitID = "Nob";
		unfinished.KillCount = 1;
		EngineLoop.Step();

		AddUnit("Boy").OnAttacked(EnemyShot(100.0f));
		// Only kills of the objective's own UnitID count: the Boy counts, the Grot does not,
		// leaving 1/2.
		AddUnit("Grot").OnAttacked(EnemyShot(100.0f));
		Assert.Equal("1/2", kills.GetProgressString());

		AddUnit("Boy").OnAttacked(EnemyShot(100.0f));
		// At level end the protect objective succeeds because its ally never died, and the
		// unfinished kill objective fails.
		ObjectiveManager.GetInstance().OnLevelFinished();

		Assert.Equal(EObjectiveState.Success, kills.GetState());
		Assert.Equal(EObjectiveState.Success, protect.GetState());
		Assert.Equal(EObjectiveState.Failure, unfinished.GetState());
	}

	/// <summary>
	/// A blast of radius 10 that falls off over its outer fifth: full damage out to 8, half at 9.
	/// </summary>
	[Fact]
	public void BlastDealsFullDamageInsideItsFalloffAndLessBeyond()
	{
		ResetLevel();
		AttackableObject near = AddUnit("Near");
		AttackableObject middle = AddUnit("Middle");
		AttackableObject edge = AddUnit("Edge");
		// Distances are measured to each unit's body centre, half its height above its pivot.
		near.transform.position = new Vector3(2.0f, -0.5f * near.ApproxHeight, 0.0f);
		middle.transform.position = new Vector3(4.0f, -0.5f * middle.ApproxHeight, 0.0f);
		edge.transform.position = new Vector3(9.0f, -0.5f * edge.ApproxHeight, 0.0f);
		EngineLoop.Step();
		float fHP = near.GetHP();

		// A fifth of the HP, so no unit dies and each loss can be compared.
		AttackInfo blast = EnemyShot(fHP * 0.2f);
		blast.DamageType = AttackDamageType.AOE;
		blast.AoEPercentage = 1.0f;
		blast.BlastRadius = 10.0f;
		blast.FalloffPercentage = 0.2f;
		AttackableObjectManager.ApplyDamage(blast, null);

		// The near unit, at 2, is well inside the full-damage radius of 8.
		float fFullDamage = fHP - near.GetHP();
		Assert.True(fFullDamage > 0.0f);
		Assert.Equal(fFullDamage, fHP - middle.GetHP(), 3);
		// At 9 the unit is halfway across the falloff band from 8 to 10, so it takes 50%.
		Assert.Equal(fFullDamage * 0.5f, fHP - edge.GetHP(), 3);
	}

	[Fact]
	public void ObjectiveWaitsIdleForItsStartEvent()
	{
		ResetLevel();
		AddListener("Level", UnitDestroyedEvent("WaveDown", "Wave"));
		Objective objective = new GameObject("Objective").AddComponent<Objective>();
		objective.KeyEventListenerID = "Level";
		// With a start event set, the objective stays idle until WaveDown fires.
		objective.StartKeyEventID = "WaveDown";
		AttackableObject wave = AddUnit("Wave");
		EngineLoop.Step();

		Assert.True(objective.IsIdle());

		wave.Kill(AttackType.Normal, AttackSource.Environment);
		EngineLoop.Step();

		Assert.Equal(EObjectiveState.Active, objective.GetState());
	}

	[Fact]
	public void LevelActionListRunsItsActionsInOrderWhenItsKeyEventFires()
	{
		ResetLevel();
		AddListener("Level", UnitDestroyedEvent("BossDown", "Boss"));
		List<string> notes = new List<string>();
		LevelActionSequencer sequencer = new GameObject("Sequencer").AddComponent<LevelActionSequencer>();
		sequencer.m_Trigger = SequencerTrigger.KeyEvent;
		sequencer.m_KeyEventListenerID = "Level";
		sequencer.m_KeyEventID = "BossDown";
		LevelAction_Wait wait = new LevelAction_Wait();
		wait.Duration = 0.5f;
		sequencer.GetLevelActions().Add(new NoteAction(notes, "first"));
		sequencer.GetLevelActions().Add(wait);
		sequencer.GetLevelActions().Add(new NoteAction(notes, "second"));
		AttackableObject boss = AddUnit("Boss");
		// Five frames without the kill: the sequencer must not run before its key event.
		EngineLoop.Run(5);

		Assert.Empty(notes);

		boss.Kill(AttackType.Normal, AttackSource.Environment);
		EngineLoop.RunUntil(() => notes.Count > 0, 5);
		// Taken at the first note, so the 0.5 second wait shows in the time to the second.
		float fFirstTime = Time.time;
		Assert.True(EngineLoop.RunUntil(() => sequencer.IsFinished, 60));

		Assert.Equal(new List<string> { "first", "second" }, notes);
		Assert.True(Time.time - fFirstTime >= 0.5f);
	}

	[Fact]
	public void SubscriberToAnEventTheListenerDoesNotHoldTakesItsDefaultAtOnce()
	{
		// No level is needed; the default callback runs during Subscribe, with no frame stepped.
		EngineLoop.Reset();
		KeyEventListener listener = AddListener("Level", UnitDestroyedEvent("BossDown", "Boss"));
		List<string> calls = new List<string>();
		KeyEventSub_Cue sub = new KeyEventSub_Cue();
		sub.SetEventID("NoSuchEvent");
		string refID = string.Empty;

		listener.Subscribe(sub, (object target, string param) => calls.Add("notify"), (object target, string param) => calls.Add("default"), ref refID);

		Assert.Equal(new List<string> { "default" }, calls);
		// A reference ID is given even when the listener does not hold the event.
		Assert.NotEqual(string.Empty, refID);
	}

	[Fact]
	public void UnsubscribedCallbackIsNotCalledWhenTheEventFires()
	{
		ResetLevel();
		KeyEventListener listener = AddListener("Level", UnitDestroyedEvent("BossDown", "Boss"));
		AttackableObject boss = AddUnit("Boss");
		List<string> calls = new List<string>();
		KeyEventSub_Cue sub = new KeyEventSub_Cue();
		sub.SetEventID("BossDown");
		string kept = "kept";
		string dropped = "dropped";
		listener.Subscribe(sub, (object target, string param) => calls.Add("kept"), null, ref kept);
		// The same subscriber twice, each call with its own reference ID, so one can be dropped
		// alone.
		listener.Subscribe(sub, (object target, string param) => calls.Add("dropped"), null, ref dropped);
		EngineLoop.Step();

		// Marked before the kill, so only the kept callback runs when the event fires.
		listener.MarkUnsubscribe("BossDown", dropped, "Level");
		boss.Kill(AttackType.Normal, AttackSource.Environment);
		EngineLoop.Step();

		Assert.Equal(new List<string> { "kept" }, calls);
	}

	[Fact]
	public void CameraSwitchChangesTheCurrentGameCameraAndMovesTheMainCamera()
	{
		EngineLoop.Reset();
		CameraManager camMgr = new GameObject("Cameras").AddComponent<CameraManager>();
		camMgr.m_MainCamera = new GameObject("Main").AddComponent<Camera>();
		CameraBase gameplayCam = AddCamera(camMgr, "GameplayCamera", new Vector3(0.0f, 5.0f, -10.0f));
		CameraBase deathCam = AddCamera(camMgr, "DeathCamera", new Vector3(20.0f, 30.0f, 0.0f));

		// The camera named GameplayCamera is current from the start.
		Assert.Same(gameplayCam, camMgr.GetCurrentGameCamera());

		// A blend time of 0 moves the main camera on the next Process.
		camMgr.SwitchGameCamera("DeathCamera", 0.0f);
		camMgr.Process(Time.deltaTime);

		Assert.Same(deathCam, camMgr.GetCurrentGameCamera());
		Assert.Equal(deathCam.transform.position, camMgr.GetMainCamera().transform.position);

		// An unknown name leaves the current camera as it was.
		camMgr.SwitchGameCamera("NoSuchCamera", 0.0f);

		Assert.Same(deathCam, camMgr.GetCurrentGameCamera());
	}

	[Fact]
	public void CameraSwitchWithABlendTimeEasesFromTheOldView()
	{
		EngineLoop.Reset();
		CameraManager camMgr = new GameObject("Cameras").AddComponent<CameraManager>();
		camMgr.m_MainCamera = new GameObject("Main").AddComponent<Camera>();
		AddCamera(camMgr, "GameplayCamera", Vector3.zero);
		CameraBase deathCam = AddCamera(camMgr, "DeathCamera", new Vector3(10.0f, 0.0f, 0.0f));
		// Puts the main camera at the gameplay view before the blend starts.
		camMgr.Process(0.1f);

		camMgr.SwitchGameCamera("DeathCamera", 1.0f);
		camMgr.Process(0.5f);
		float fHalfway = camMgr.GetMainCamera().transform.position.x;
		camMgr.Process(0.5f);

		// After half of a one second blend the camera lies strictly between the two views; the
		// range allows for easing.
		Assert.InRange(fHalfway, 1.0f, 9.0f);
		Assert.Equal(deathCam.transform.position, camMgr.GetMainCamera().transform.position);
	}

	[Fact]
	public void PatrolBuiltFromASeedGivesTheSameEnemiesTwice()
	{
		ResetLevel();
		GameDataPatrol patrol = GameData.GetInstance().GetLevelByID("PL01").GetChallenge(0) as GameDataPatrol;
		// A fixed seed, so each build draws the same patrol.
		patrol.SetDebugPatrolValues(1234, "RS", "HB01");
		GameData.GetInstance().SetSelectedChallenge(patrol);
		PatrolEnemyDef orks = ScriptableObject.CreateInstance<PatrolEnemyDef>();
		// Six enemies of each of four spawner types, 24 in all to draw from.
		foreach (PatrolSpawnerTypes spawnerType in new PatrolSpawnerTypes[] { PatrolSpawnerTypes.Human_Assault, PatrolSpawnerTypes.Human_Rockets, PatrolSpawnerTypes.Vehicle_Tanks, PatrolSpawnerTypes.Melee })
		{
			for (int i = 0; i < 6; i++)
			{
				PatrolEnemyInfo enemy = new PatrolEnemyInfo();
				enemy.m_prefabName = spawnerType + "_" + i;
				enemy.m_spawnerType = spawnerType;
				orks.m_enemies.Add(enemy);
			}
		}

		List<string> first = BuildPatrolEnemies(orks);
		// Built again by a fresh manager; the seed alone must reproduce the list.
		List<string> second = BuildPatrolEnemies(orks);

		// Three humans (one of them an assault unit), three vehicles and one melee unit are drawn.
		Assert.Equal(7, first.Count);
		Assert.Equal(first, second);
	}

	/// <summary>
	/// A patrol manager as the patrol scene holds it: the enemy defs and a start, two middle and an
	/// end section. Returns the names of the enemies its Init chose.
	/// </summary>
	private static List<string> BuildPatrolEnemies(PatrolEnemyDef orks)
	{
		PatrolManager patrolMgr = new GameObject("Patrol").AddComponent<PatrolManager>();
		SetField(patrolMgr, "m_orkEnemyDef", orks);
		// Both factions get the same defs, so whichever one the patrol uses draws from this list.
		SetField(patrolMgr, "m_chaosEnemyDef", orks);
		SetField(patrolMgr, "m_startSectionPrefabs", new List<GameObject> { PatrolSectionPrefab("Start") });
		SetField(patrolMgr, "m_sectionPrefabs", new List<GameObject> { PatrolSectionPrefab("MiddleA"), PatrolSectionPrefab("MiddleB") });
		PatrolModule end = new PatrolModule();
		end.m_moduleObject = PatrolSectionPrefab("End");
		SetField(patrolMgr, "m_endSectionPrefabs2", new List<PatrolModule> { end });

		patrolMgr.Init();

		List<string> names = new List<string>();
		// Groups not filled are null and are skipped.
		foreach (List<PatrolEnemyInfo> group in (List<PatrolEnemyInfo>[])GetField(patrolMgr, "m_enemySubGroups"))
		{
			if (group != null)
			{
				group.ForEach(enemy => names.Add(enemy.m_prefabName));
			}
		}
		// Destroyed at once, so the second build finds no manager left from the first.
		UnityEngine.Object.DestroyImmediate(patrolMgr.gameObject);
		return names;
	}

	private static GameObject PatrolSectionPrefab(string strEnvScene)
	{
		GameObject sectionObj = new GameObject(strEnvScene);
		PatrolSection section = sectionObj.AddComponent<PatrolSection>();
		SetField(section, "m_environmentScene", strEnvScene);
		GameObject gameplayObj = new GameObject("Gameplay");
		gameplayObj.transform.SetParent(sectionObj.transform, false);
		PatrolGamePlay gameplay = gameplayObj.AddComponent<PatrolGamePlay>();
		gameplay.StartSpline = gameplayObj.AddComponent<GameSpline>();
		section.m_gameplayVariants.Add(gameplay);
		// Kept inactive, so the section's components do not start as a live scene object.
		sectionObj.SetActive(false);
		return sectionObj;
	}

	private static void SetField(object target, string strField, object value)
	{
		// A field name that does not match makes GetField return null, and the SetValue call then
		// throws.
		target.GetType().GetField(strField, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	private static object GetField(object target, string strField)
	{
		return target.GetType().GetField(strField, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
	}

	private static CameraBase AddCamera(CameraManager camMgr, string strName, Vector3 vPos)
	{
		GameObject camObj = new GameObject(strName);
		camObj.transform.SetParent(camMgr.transform, false);
		camObj.transform.position = vPos;
		CameraBase cam = camObj.AddComponent<CameraBase>();
		cam.m_CameraName = strName;
		return cam;
	}
}
