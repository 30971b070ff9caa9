// The start's level table: the level scenes a mission loads and the prefabs it instantiates by resource path (the files are not here).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using static Scenes;

/// <summary>
/// The level scenes and the prefabs that a mission loads, with the components and the wiring between them that
/// the scene and prefab files would hold; a serialized field that nothing sets here gets a blank placeholder. A
/// level's environment scene (its Env in the GameData XML) holds the Game, its cameras and the unit highlights;
/// each challenge's gameplay scene ("&lt;Env&gt; - &lt;Gameplay&gt;", which Game loads) the GameplayRoot with the
/// spline the knight starts on; a patrol's environment the PatrolManager too. The in-game screen groups of
/// <see cref="Scenes"/> take their mission wiring from here (<see cref="HUD"/>, <see cref="InGameUI"/>); the
/// objects are made with the helpers of <see cref="Scenes"/>.
/// </summary>
public static class Levels
{
	public static void Register()
	{
		Level("FD", false, "Story");
		Level("RS", false, "Story", "Speed", "Survivor", "Survival", "V1_Tutorial", "V1_Duel");
		Level("HB", false, "Story", "Speed");
		Level("RS_Patrol", true, "Patrol");
		Level("HB_Patrol", true, "Patrol");

		// The knight of each model (KnightModel.GetPlayerPrefabPath): the bodies differ in their art alone.
		Resources.RegisterPrefab(KnightModel.GetPlayerPrefabPath(KnightModel.MeshType.ImperialKnight), Player);
		Resources.RegisterPrefab(KnightModel.GetPlayerPrefabPath(KnightModel.MeshType.ChaosKnight), Player);
		Resources.RegisterPrefab(KnightModel.GetPlayerPrefabPath(KnightModel.MeshType.QuestorisKnight), Player);
		// The multiplayer opponent's knight of each model (KnightModel.GetNPCPrefabPath).
		Resources.RegisterPrefab(KnightModel.GetNPCPrefabPath(KnightModel.MeshType.ImperialKnight), NPCKnight);
		Resources.RegisterPrefab(KnightModel.GetNPCPrefabPath(KnightModel.MeshType.ChaosKnight), NPCKnight);
		Resources.RegisterPrefab(KnightModel.GetNPCPrefabPath(KnightModel.MeshType.QuestorisKnight), NPCKnight);
	}

	private static void Level(string env, bool patrol, params string[] gameplays)
	{
		SceneManager.RegisterScene(env, () =>
		{
			Game game = new GameObject("Game").AddComponent<Game>();
			game.m_CamMgr = Child<CameraManager>(game.transform, "CameraManager");
			game.m_CamMgr.m_MainCamera = Child<Camera>(game.m_CamMgr.transform, "MainCamera");
			Child<CameraDefault>(game.m_CamMgr.transform, "GameplayCamera").m_CameraName = "GameplayCamera";
			Child<CameraDefault>(game.m_CamMgr.transform, "WideCamera").m_CameraName = "WideCamera";
			// The rings drawn under highlighted units, which a unit leaves when it dies.
			Child<UnitHighlightManager>(game.transform, "UnitHighlightManager");
			if (patrol)
			{
				Patrol(env);
			}
		});
		if (patrol)
		{
			// Each patrol section's environment: the module that the section takes in once it has loaded.
			foreach (string section in s_patrolSections)
			{
				SceneManager.RegisterScene(env + "_" + section, () => new GameObject("Module").tag = "PatrolModule");
			}
		}
		foreach (string gameplay in gameplays)
		{
			string id = gameplay;
			SceneManager.RegisterScene(env + " - " + id, () =>
			{
				GameplayRoot root = new GameObject("GameplayRoot").AddComponent<GameplayRoot>();
				root.EnvID = env;
				root.GameplayID = id;
				root.StartGameSpline = Spline(root.transform, "StartSpline", 5);
				// Passing the second control point saves a checkpoint; the third turns to the wide camera, drawn back.
				Actions(root.StartGameSpline.GetControlPoint(1), new LevelAction_Checkpoint());
				CameraDefDefault wide = ScriptableObject.CreateInstance<CameraDefDefault>();
				wide.Config.CamDist = 8.0f;
				Actions(root.StartGameSpline.GetControlPoint(2), new LevelAction_Camera { CameraName = "WideCamera", BlendTime = 1.0f, DefaultConfig = wide });
			});
		}
	}

	/// <summary>The sections of a patrol: its start, the middle sections it draws from, its end.</summary>
	private static readonly string[] s_patrolSections = { "Start", "MiddleA", "MiddleB", "End" };

	/// <summary>
	/// A patrol environment's manager with its section prefabs (blank: no spawners, no art), each in an environment
	/// scene of its own; the enemy defs are blank.
	/// </summary>
	private static void Patrol(string env)
	{
		PatrolManager patrolMgr = new GameObject("PatrolManager").AddComponent<PatrolManager>();
		GameObject[] sections = System.Array.ConvertAll(s_patrolSections, section => PatrolSection(patrolMgr.transform, env + "_" + section));
		Wire(patrolMgr, "m_startSectionPrefabs", new List<GameObject> { sections[0] });
		Wire(patrolMgr, "m_sectionPrefabs", new List<GameObject> { sections[1], sections[2] });
		Wire(patrolMgr, "m_endSectionPrefabs2", new List<PatrolModule> { new PatrolModule { m_moduleObject = sections[3] } });
	}

	/// <summary>
	/// A patrol section prefab: one gameplay variant, its spline (two control points) with the markers where it
	/// joins the section before it and the one after, facing along it.
	/// </summary>
	private static GameObject PatrolSection(Transform parent, string envScene)
	{
		PatrolSection section = Hidden(Child<PatrolSection>(parent, envScene));
		Wire(section, "m_environmentScene", envScene);
		PatrolGamePlay gameplay = Child<PatrolGamePlay>(section.transform, "Gameplay");
		gameplay.StartSpline = Spline(gameplay.transform, envScene + "_Spline", 2);
		gameplay.EntranceMarker = Node(gameplay.transform, "EntranceMarker").gameObject;
		gameplay.ExitMarker = Node(gameplay.transform, "ExitMarker").gameObject;
		gameplay.ExitMarker.transform.localPosition = new Vector3(0.0f, 0.0f, gameplay.StartSpline.GetTotalLength());
		section.m_gameplayVariants.Add(gameplay);
		return section.gameObject;
	}

	/// <summary>
	/// A straight spline along +z with this many control points 20 apart, each cut into the spline's 4 steps, as the
	/// level editor bakes them.
	/// </summary>
	private static GameSpline Spline(Transform parent, string name, int controlPoints)
	{
		GameSpline spline = Child<GameSpline>(parent, name);
		const float k_step = 5.0f;
		int steps = spline.GetNumSubdivSteps();
		List<GameSplineControlPoint> cps = spline.GetControlPoints();
		GameSplinePoint[] points = new GameSplinePoint[(controlPoints - 1) * steps + 1];
		for (int i = 0; i < points.Length; i++)
		{
			points[i] = new GameSplinePoint(new Vector3(0.0f, 0.0f, i * k_step));
			points[i].m_vDir = Vector3.forward;
			points[i].m_fDistance = i * k_step;
			if (i % steps == 0)
			{
				GameSplineControlPoint cp = new GameSplineControlPoint(points[i].m_vPos);
				cp.m_vDir = Vector3.forward;
				cp.m_fDistance = points[i].m_fDistance;
				cps.Add(cp);
			}
		}
		Wire(spline, "m_aPoints", points);
		Wire(spline, "m_fLength", points[points.Length - 1].m_fDistance);
		return spline;
	}

	/// <summary>The level actions of a control point, as the loader hands them over: by type, then put back in order.</summary>
	private static void Actions(GameSplineControlPoint cp, params LevelAction[] actions)
	{
		LevelActionList list = new LevelActionList();
		foreach (LevelAction action in actions)
		{
			if (action is LevelAction_Wait)
			{
				list.m_LevelActions_Wait.Add((LevelAction_Wait)action);
			}
			else if (action is LevelAction_Camera)
			{
				list.m_LevelActions_Camera.Add((LevelAction_Camera)action);
			}
			else
			{
				list.m_LevelActions_Checkpoint.Add((LevelAction_Checkpoint)action);
			}
			list.m_Types.Add(action.GetType().Name);
		}
		((ISerializationCallbackReceiver)list).OnAfterDeserialize();
		Wire(cp, "m_LevelActionList", list);
	}

	/// <summary>
	/// The player's knight: the body with the bones that the code finds by name, and the knight's parts and weapons
	/// (the prologue's loadout: stubber, battle cannon, missile launcher, chainsword, shield) where its wargear
	/// sits, wired to the Player as the prefab holds them.
	/// </summary>
	private static GameObject Player()
	{
		GameObject root = new GameObject("Player", typeof(Rigidbody), typeof(Animator), typeof(WalkRootMotion), typeof(Animation), typeof(FootstepAudio), typeof(MeleePlayer));
		Player player = root.AddComponent<Player>();
		player.Faction = FactionType.DarkAngel;
		Transform hips = Node(root.transform, "Hips");
		root.GetComponent<FootstepAudio>().m_Feet = new[] { Node(hips, "LeftFoot").gameObject, Node(hips, "RightFoot").gameObject };
		Transform upperBody = Node(hips, "UpperBody");
		player.m_UpperBody = upperBody.gameObject;
		player.m_GunCameraAttachPoint = Node(upperBody, "GunCameraAttachPoint").gameObject;
		Node(upperBody, "Head");

		player.m_SmallGun = Child<AudioSource>(Node(upperBody, "SmallGunAttach"), "Stubber").gameObject.AddComponent<PlayerGun>();
		Wire(player.m_SmallGun, "m_HeatGlow", HeatGlow(player.m_SmallGun.transform));
		Wire(player.m_SmallGun, "m_BeamPrefab", Hidden(Child<Projectile>(player.m_SmallGun.transform, "Bullet")).gameObject);
		player.m_PrimaryCannon = Child<PlayerCannon>(Node(upperBody, "RightHandFix"), "BattleCannon");
		player.m_PrimaryCannon.m_HeatGlow = HeatGlow(player.m_PrimaryCannon.transform);
		player.m_PrimaryCannon.m_ProjectilePrefab = Hidden(Child<Projectile>(player.m_PrimaryCannon.transform, "Shell")).gameObject;
		player.m_CarapaceWeapon = Child<PlayerMissileLauncher>(Node(upperBody, "CarapaceWeaponAttach"), "Missiles");
		Wire(player.m_CarapaceWeapon, "m_homingMissile", Hidden(Child<ProjectileHomingMissile>(player.m_CarapaceWeapon.transform, "HomingMissile")));
		player.m_MeleeWeapon = Child<PlayerMeleeWeapon>(Node(Node(upperBody, "LeftForeArm"), "LeftHand"), "Chainsword");
		player.m_Shield = Child<PlayerShield>(upperBody, "Shield");

		GameObject cameraPos = Node(Node(root.transform, "CameraRig"), "CameraPos").gameObject;
		player.m_CameraAnimator = cameraPos.transform.parent.gameObject.AddComponent<PlayerCameraAnimator>();
		player.m_CameraAnimator.m_CameraPosObj = cameraPos;
		player.m_CameraAnimator.m_Animation = cameraPos.transform.parent.gameObject.AddComponent<Animation>();
		return root;
	}

	/// <summary>The multiplayer opponent's knight: the large enemy that the opponent's wargear arms.</summary>
	private static GameObject NPCKnight()
	{
		GameObject root = new GameObject("NPCKnight", typeof(Animator), typeof(BehaviourHandlerWaypointMovement));
		root.AddComponent<NPCKnight>();
		return root;
	}

	/// <summary>A barrel's heat glow: a renderer with its own material, which the glow tints.</summary>
	private static GunBarrelHeatGlow HeatGlow(Transform barrel)
	{
		GunBarrelHeatGlow glow = Child<GunBarrelHeatGlow>(barrel, "HeatGlow");
		glow.m_glow = Child<MeshRenderer>(glow.transform, "Glow");
		glow.m_glow.sharedMaterial = new Material((Shader)null);
		return glow;
	}

	/// <summary>The in-game HUD (a screen of its group scene): the roots that it shows and fades through their canvas groups.</summary>
	public static void HUD(HUD hud)
	{
		hud.m_HUDRoot_Gameplay = UIChild<CanvasGroup>(hud.transform, "HUDRoot_Gameplay").gameObject;
		hud.m_HUDRoot_Letterboxed = UIChild<CanvasGroup>(hud.transform, "HUDRoot_Letterboxed").gameObject;
		hud.m_HUDRoot_Dialogue = UIChild<CanvasGroup>(hud.transform, "HUDRoot_Dialogue").gameObject;
		Wire(hud, "m_MultiplayerElementsRoot", UIChild<CanvasGroup>(hud.transform, "MultiplayerElementsRoot").gameObject);
		// The checkpoint notice, with the sequence of tweens that shows and hides it.
		hud.m_CheckpointNotification = UIChild<PTTweenSequencer>(hud.transform, "CheckpointNotification").gameObject.AddComponent<HUDCheckpointNotification>();
		// The templates that the HUD's pools copy.
		hud.m_ThreatIndicatorTemplate = Hidden(UIChild<HUDThreatIndicator>(hud.transform, "ThreatIndicatorTemplate"));
		hud.m_MeleeIndicatorTemplate = Hidden(UIChild<HUDThreatIndicator>(hud.transform, "MeleeIndicatorTemplate"));
		hud.m_FloatingTextTemplate = Hidden(UIChild<HUDFloatingText>(hud.transform, "FloatingTextTemplate"));
		hud.m_LockedTargetTemplate = Hidden(UIChild<HUDLockedTarget>(hud.transform, "LockedTargetTemplate"));
		hud.m_CombatTextTemplate = Hidden(UIChild<HUDCombatText>(hud.transform, "CombatTextTemplate"));
		// The in-game UI's sound bank ("InGameUI_" sounds), which the HUD loads: the loop that a results total plays
		// while it counts up, whose source the code holds on to.
		PTAudioBank inGameUI = ScriptableObject.CreateInstance<PTAudioBank>();
		inGameUI.m_AudioBankName = "InGameUI";
		inGameUI.m_Sounds.Add(new PTSoundEffect { ID = "Popup_Total_Loop", Sounds = new[] { new AudioClip() } });
		Wire(hud.gameObject.AddComponent<AudioBankSetup>(), "m_audioBanks", new[] { inGameUI });
	}

	/// <summary>
	/// What the in-game screens' group holds besides the screens: the backdrop behind them, the end-of-mission
	/// banners, and the currency that the results spray towards the currency bar.
	/// </summary>
	public static void InGameUI(Transform group)
	{
		UIChild<InGameUIBackground>(group, "InGameUIBackground");
		UIChild<InGameUIBanners>(group, "InGameUIBanners");
		UIChild<UICurrencySpew>(group, "UICurrencySpew");
	}

	/// <summary>
	/// The screen before a mission: a panel for each consumable the player takes into it (the revive and the four
	/// blessings), whose button opens the shop of its packs, and the screen's copy of the loading screen's content,
	/// which a restarted mission shows already half off (the loading screen is gone by then).
	/// </summary>
	public static void PreMission(UIScreen_PreMission preMission)
	{
		preMission.m_LoadingScreenContent = UIChild<LoadingScreenContent>(preMission.transform, "LoadingScreenContent");
		preMission.m_LoadingScreenContent.gameObject.AddComponent<Animation>().AddClip(new AnimationClip(), "LoadingScreen_TransitionHalfOff");
		UIChild<RectTransform>(preMission.m_LoadingScreenContent.transform, "ContinueButtonGroup");
		Wire(preMission.m_LoadingScreenContent, "m_isRestartMissionInstance", true);
		preMission.m_ConsumablePanels = UIChildren<UIConsumablePanel>(preMission.transform, "ConsumablePanel", (int)EConsumable.NUM_CONSUMABLES);
		for (int i = 0; i < preMission.m_ConsumablePanels.Length; i++)
		{
			UIConsumablePanel panel = preMission.m_ConsumablePanels[i];
			panel.m_consumableType = (EConsumable)i;
			panel.m_button = UIChild<PTUIScreenButton>(panel.transform, "Button");
			panel.m_button.onClick.AddListener(panel.IconTapped);
		}
	}

	/// <summary>
	/// The results of a mission won, under the currency bar: the lines of score, XP and ore and their totals, which
	/// its tween sequence brings in, the three medals that fill to the stars won (a patrol's rank and medal instead, a
	/// special mission's picture alone), the colours of the time bonus and the images of the patrol ranks.
	/// </summary>
	public static void ResultsScreen(UIScreen_ResultsScreen results)
	{
		Transform screen = results.transform;
		Wire(results, "UsesCurrencyBar", true);
		results.m_baseScoreTweener = UIChild<ScoreLineTweener>(screen, "BaseScore");
		results.m_timeBonusTweener = UIChild<ScoreLineTweener>(screen, "TimeBonus");
		results.m_healthBonusTweener = UIChild<ScoreLineTweener>(screen, "HealthBonus");
		results.m_killsTweener = UIChild<ScoreLineTweener>(screen, "Kills");
		results.m_totalScoreTweener = Total(screen, "TotalScore", EScoreFormat.Score);
		results.m_missionXPTweener = UIChild<ScoreLineTweener>(screen, "MissionXP");
		results.m_killXPTweener = UIChild<ScoreLineTweener>(screen, "KillXP");
		results.m_totalXPTweener = Total(screen, "TotalXP", EScoreFormat.XP);
		results.m_medalRewardTweener = UIChild<ScoreLineTweener>(screen, "MedalReward");
		results.m_salvagedOreTweener = UIChild<ScoreLineTweener>(screen, "SalvagedOre");
		results.m_totalOreTweener = Total(screen, "TotalOre", EScoreFormat.SoftCurr);
		results.m_totalOreTweener.m_currencySpew = true;
		results.m_medalTweener = UIChild<ResultsScreenMedalTweener>(screen, "Medals");
		results.m_medalTweener.m_medals = UIChildren<ResultsScreenMedal>(results.m_medalTweener.transform, "Medal", 3);
		results.m_patrolRankTweener = UIChild<ResultsScreenPatrolMedalTweener>(screen, "PatrolRank");
		results.m_patrolMedalTweener = UIChild<ResultsScreenPatrolMedalTweener>(screen, "PatrolMedal");
		PTTweener[] lines = { results.m_baseScoreTweener, results.m_timeBonusTweener, results.m_healthBonusTweener, results.m_killsTweener,
			results.m_totalScoreTweener, results.m_missionXPTweener, results.m_killXPTweener, results.m_totalXPTweener, results.m_medalRewardTweener,
			results.m_salvagedOreTweener, results.m_totalOreTweener };
		results.m_MissionTweenSequencer = Sequence(screen, "MissionSequence", lines, results.m_medalTweener);
		results.m_PatrolTweenSequencer = Sequence(screen, "PatrolSequence", lines, results.m_patrolRankTweener, results.m_patrolMedalTweener);
		results.m_SpecialTweenSequencer = Sequence(screen, "SpecialSequence", lines);
		results.m_timeBonusColors = new[] { Color.green, Color.yellow, Color.red };
		results.m_rankImageList = new Sprite[System.Enum.GetValues(typeof(PatrolRank)).Length];
	}

	/// <summary>The level-up screen, under the currency bar: its XP bar's group and its rewards' group, which it fades in in turn.</summary>
	public static void LevelUp(UIScreen_LevelUp levelUp)
	{
		Wire(levelUp, "UsesCurrencyBar", true);
		levelUp.m_barGroupTweener = UIChild<CanvasGroup>(levelUp.transform, "BarGroup").gameObject.AddComponent<PTTweenAlpha>();
		levelUp.m_rewardsGroupTweener = UIChild<CanvasGroup>(levelUp.transform, "RewardsGroup").gameObject.AddComponent<PTTweenAlpha>();
	}

	/// <summary>A total that counts up to its value in the format given.</summary>
	private static ScoreTotalTweener Total(Transform parent, string name, EScoreFormat format)
	{
		ScoreTotalTweener total = UIChild<ScoreTotalTweener>(parent, name);
		total.m_ScoreFormat = format;
		return total;
	}

	/// <summary>A sequence that starts these tweeners in order.</summary>
	private static PTTweenSequencer Sequence(Transform parent, string name, PTTweener[] tweeners, params PTTweener[] more)
	{
		PTTweenSequencer sequence = UIChild<PTTweenSequencer>(parent, name);
		List<PTTweener> all = new List<PTTweener>(tweeners);
		all.AddRange(more);
		sequence.m_tweenerSequence = all.ConvertAll(tweener => new PTTweenSequenceEntry { tweener = tweener }).ToArray();
		return sequence;
	}

	/// <summary>A template that pools and copies are made from, hidden as templates are.</summary>
	private static T Hidden<T>(T component) where T : Component
	{
		component.gameObject.SetActive(false);
		return component;
	}
}
