using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Acts as the singleton once Init runs. Lightmap bookkeeping is static and shared across
/// instances.
/// </summary>
public class PatrolManager : MonoBehaviour
{
	#region Enums
	
	//  For the group of enemies to spawn from, which we randomly determine
	private enum PatrolSpawnerGroupType
	{
		Human = 0,
		Vehicle,
		Melee,
		Count
	}

	// Used to map groups of different Spawners onto group categories for random generation
	// Eg. either human, vehicle or melee at the moment
	private struct SpawnerGroupData
	{
		public bool m_alwaysSelectOne;					// Always choose one enemy of the given type for this group
		public PatrolSpawnerTypes m_alwaysSelectType;	// Use along with AlwaysSelectOne

		/// <summary>
		/// Includes the guaranteed pick when m_alwaysSelectOne is set.
		/// </summary>
		public int m_numToChoose;						// How many of each type do we get to choose from

		public SpawnerGroupData( int numToChoose, bool alwaysSelectOne = false, PatrolSpawnerTypes alwaysSelectType = PatrolSpawnerTypes.Human_Assault )
		{
			m_numToChoose = numToChoose;
			m_alwaysSelectOne = alwaysSelectOne;
			m_alwaysSelectType = alwaysSelectType;
		}
	}

	#endregion

	#region Private members
#pragma warning disable 0649

	// Singleton
	private static PatrolManager s_instance = null;

	private static FactionType s_missionFaction = FactionType.Ork;

	//  Used for selecting the correct prefabs for our enemies every time we load a new level (section)
	[SerializeField]
	private PatrolEnemyDef m_orkEnemyDef;
	[SerializeField]
	private PatrolEnemyDef m_chaosEnemyDef;

	#pragma warning restore 0649

	//  Data for spawning the random enemy groupings.  Unfortunately the enemy groupings are predefined by hand atm.
	[SerializeField]
	private List<GameObject> m_startSectionPrefabs = new List<GameObject>();
	[SerializeField]
	private List<GameObject> m_sectionPrefabs = new List<GameObject>();
	[SerializeField]
	private List<PatrolModule> m_endSectionPrefabs2 = new List<PatrolModule>();

	private int m_sectionsLong = 4;
	private int m_seed = 0;
	private PTRandom m_seededRandom;

	private List<GameObject> m_staticBatchingList = new List<GameObject>();
	private bool m_debugPatrol = false;
	private string m_debugProgressionMaxLevel = string.Empty;

	private List<int> m_endModuleIndexFulfillingRequirementToBeUsed = new List<int>();

	// Information about money we reward the player in a patrol session
	public int m_softCurrencyReward
	{
		get; set;
	}

	private PatrolEnemyDef m_activeEnemyDef;

	bool m_isInitialised = false;
	bool m_isPeriodicChallenge = false;

	EPatrolSpecialKnightType m_eSpecialKnightAtEnd = EPatrolSpecialKnightType.None;

	// Light probes stored before the patrol sections are loaded and restored afterwards
	private LightProbes m_lightProbeData;

	private Dictionary<string, List<PatrolGamePlay>> m_availableGameplays = new Dictionary<string, List<PatrolGamePlay>>();
	private List<PatrolSection> m_patrolSequence = new List<PatrolSection>();
	private Queue<GameSpline> m_patrolSplines = new Queue<GameSpline>();

	//  Lists for spawning enemy groups
	private List<PatrolEnemyInfo>[] m_enemySubGroups = new List<PatrolEnemyInfo>[(int)PatrolSpawnerGroupType.Count];
	private Dictionary<PatrolSpawnerGroupType, SpawnerGroupData> m_enemySubGroupData = new Dictionary<PatrolSpawnerGroupType, SpawnerGroupData>();
	private List<PatrolEnemyInfo>[] m_priorityList = new List<PatrolEnemyInfo>[(int)PatrolSpawnerGroupType.Count];

	private Dictionary<PatrolSpawnerTypes, PatrolSpawnerGroupType> m_spawnerTypeGroupMap = new Dictionary<PatrolSpawnerTypes, PatrolSpawnerGroupType>();

	// Melee def used for melee commands in early patrols
	private const string k_strMeleeDefOveride = "MeleeDef_Early_Patrols";

	//  Used for caching enemy names for specific spawner types, so we don't have to go get random enemys
	//  for each individual spawner
	private List<string>[] m_cachedSpawnerTypeEnemyNames = new List<string>[(int)PatrolSpawnerTypes.Count];

	// For sorting enemies based on weapons improving effectiveness in Loadout
	private static System.Comparison<PatrolEnemyInfo> s_comparisonFunc = delegate( PatrolEnemyInfo a1, PatrolEnemyInfo a2 )
	{
		return a1.m_weaponScore.CompareTo( a2.m_weaponScore );
	};

	// Light maps of the patrol sections are appended to the LightmapSettings;
	// each section keeps track of the offset its light maps start at
	private static Dictionary<string, int> s_lightmapOffsets = new Dictionary<string, int>();
	private static List<LightmapData> s_lightmapData = new List<LightmapData>();

	#endregion
	
	#region Methods - Public
	
	// Singleton
	public static PatrolManager GetInstance()
	{
		return s_instance;
	}
	
	public static FactionType MissionFaction
	{
		get { return s_missionFaction; }
	}
	
	public bool LevelLoaded
	{
		get { return m_isInitialised; }
	}
	
	public int Seed
	{
		get { return m_seed; }
		set { m_seed = value; }
	}
	
	public PatrolEnemyDef OrkEnemies
	{
		get { return m_orkEnemyDef; }
	}
	
	public PatrolEnemyDef ChaosEnemies
	{
		get { return m_chaosEnemyDef; }
	}
	
	public PatrolEnemyDef ActiveEnemyDef
	{
		get { return m_activeEnemyDef; }
	}
	
	public int SeededRandom(int maxValue)
	{
		// Shares the patrol's generator, so every external call advances the sequence and changes
		// what later seeded picks return.
		return m_seededRandom.Range(0, maxValue);
	}
	
	public static bool HasFinishedLoading()
	{
		if(GetInstance() == null)
		{
			return true; // If we don't have a patrol, return true as we're probably testing a different scene
		}
		return GetInstance().LevelLoaded;
	}
	
	public void Init()
	{
		s_instance = this;
		m_isInitialised = false;
		m_debugPatrol = false;
		m_debugProgressionMaxLevel = string.Empty;

		// Set the seed
		EChallengeType challengeType = GameData.GetInstance().GetSelectedChallenge().GetChallengeType();
		m_isPeriodicChallenge = challengeType == EChallengeType.Periodic;
		m_eSpecialKnightAtEnd = EPatrolSpecialKnightType.None;

		GameDataChallenge selectedChallenge = GameData.GetInstance().GetSelectedChallenge();
		if (selectedChallenge.GetChallengeType() == EChallengeType.Periodic)
		{
			// -1 means no test seed is set. Any other value overrides the active challenge's seed.
			if (GameData.GetInstance().GetPeriodicChallengeTestSeed() != -1)
			{
				m_seed = GameData.GetInstance().GetPeriodicChallengeTestSeed();
			}
			else
			{
				m_seed = GameData.GetInstance().GetActivePeriodicChallenge().Seed;
			}

			// Work out which knight is at the end
			switch (GameData.GetInstance().GetActivePeriodicChallenge().GetSpecialType())
			{
				case PeriodicChallengeSpecialType.Renegade:
					m_eSpecialKnightAtEnd = EPatrolSpecialKnightType.RenegadeKnight;
					break;
				case PeriodicChallengeSpecialType.Demon:
					m_eSpecialKnightAtEnd = EPatrolSpecialKnightType.Demon;
					break;
				case PeriodicChallengeSpecialType.CustomPlayerPatrol:
					m_eSpecialKnightAtEnd = EPatrolSpecialKnightType.CustomPlayer;
					break;
				case PeriodicChallengeSpecialType.Multiplayer:
					m_eSpecialKnightAtEnd = EPatrolSpecialKnightType.CustomPlayer;
					break;
				default:
					m_eSpecialKnightAtEnd = EPatrolSpecialKnightType.None;
					break;
			}
		}
		else
		{
			GameDataPatrol selectedPatrol = selectedChallenge as GameDataPatrol;
			m_seed = selectedPatrol.GetSeed();
			m_debugPatrol = selectedPatrol.GetIsDebugPatrol();
			m_debugProgressionMaxLevel = selectedPatrol.GetDebugProgressionMaxLevel();
		}

		// The int seed is reinterpreted as uint, so a negative seed such as -1 becomes 4294967295.
		m_seededRandom = new PTRandom( ( uint )m_seed, false );

		// These dictionaries are filled with Add and never cleared, so Init runs once per
		// instance; a second call throws on the duplicate keys. Human chooses 3 with one
		// guaranteed Human_Assault. Vehicle chooses 3 with none guaranteed. Melee chooses 2 with
		// one guaranteed Melee.
		m_enemySubGroupData.Add( PatrolSpawnerGroupType.Human, new SpawnerGroupData( 3, true, PatrolSpawnerTypes.Human_Assault ) );
		m_enemySubGroupData.Add( PatrolSpawnerGroupType.Vehicle, new SpawnerGroupData( 3 ) );
		m_enemySubGroupData.Add( PatrolSpawnerGroupType.Melee, new SpawnerGroupData( 2, true, PatrolSpawnerTypes.Melee ) );

		// Every PatrolSpawnerTypes value below Count must be mapped here. InitEnemySubgroups looks
		// up each one, and a missing key throws KeyNotFoundException.
		m_spawnerTypeGroupMap.Add( PatrolSpawnerTypes.Human_Assault, PatrolSpawnerGroupType.Human );
		m_spawnerTypeGroupMap.Add( PatrolSpawnerTypes.Human_Rockets, PatrolSpawnerGroupType.Human );
		m_spawnerTypeGroupMap.Add( PatrolSpawnerTypes.Human_Grenades, PatrolSpawnerGroupType.Human );
		m_spawnerTypeGroupMap.Add( PatrolSpawnerTypes.Human_Captain, PatrolSpawnerGroupType.Human );
		m_spawnerTypeGroupMap.Add( PatrolSpawnerTypes.Vehicle_Air, PatrolSpawnerGroupType.Vehicle );
		m_spawnerTypeGroupMap.Add( PatrolSpawnerTypes.Vehicle_APC, PatrolSpawnerGroupType.Vehicle );
		m_spawnerTypeGroupMap.Add( PatrolSpawnerTypes.Vehicle_DropPod, PatrolSpawnerGroupType.Vehicle );
		m_spawnerTypeGroupMap.Add( PatrolSpawnerTypes.Vehicle_Fast, PatrolSpawnerGroupType.Vehicle );
		m_spawnerTypeGroupMap.Add( PatrolSpawnerTypes.Vehicle_Hover, PatrolSpawnerGroupType.Vehicle );
		m_spawnerTypeGroupMap.Add( PatrolSpawnerTypes.Vehicle_Tanks, PatrolSpawnerGroupType.Vehicle );
		m_spawnerTypeGroupMap.Add( PatrolSpawnerTypes.Melee, PatrolSpawnerGroupType.Melee );
		m_spawnerTypeGroupMap.Add( PatrolSpawnerTypes.Melee_Air, PatrolSpawnerGroupType.Melee );
		m_spawnerTypeGroupMap.Add( PatrolSpawnerTypes.Melee_APC, PatrolSpawnerGroupType.Melee );
		m_spawnerTypeGroupMap.Add( PatrolSpawnerTypes.Melee_LongRange, PatrolSpawnerGroupType.Melee );

		GameDataLevel HB02 = GameData.GetInstance().GetLevelByID( "HB02" );
		bool m_bCheckIfBeforeHB02 = false;
		if( m_debugPatrol )
		{
			int iLevelsCompared = GameDataUnlocking.CheckWhichLevelIsFirst( HB02.GetID(), m_debugProgressionMaxLevel );

			// Only a comparison result of 0 or -1 sets the flag. Any other value keeps a debug
			// patrol on Ork.
			if( iLevelsCompared == 0 || iLevelsCompared == -1 )
				m_bCheckIfBeforeHB02 = true;
		}
		
		// && binds tighter than ||. This reads as (not debug, HB02 exists and has a cleared
		// challenge) or periodic or the debug check passed. Otherwise the faction stays Ork.
		if (!m_debugPatrol && HB02 != null && HB02.IsAnyChallengeCleared() || m_isPeriodicChallenge || m_bCheckIfBeforeHB02)
		{
			// When this branch runs it makes the first draw from the seeded generator.
			// InitEnemySubgroups and GenerateLevel draw after it, so for a given seed every later
			// choice depends on this call order. Adding, removing or moving a draw here changes
			// the whole patrol.
			s_missionFaction = (FactionType)m_seededRandom.Range(0, 2);
		}
		else
		{
			s_missionFaction = FactionType.Ork;
		}

		m_activeEnemyDef = (s_missionFaction == FactionType.Ork) ? m_orkEnemyDef : m_chaosEnemyDef;
		
		// Choose the enemies this patrol can use
		InitEnemySubgroups();

		// Load in the declared list of prefabs
		GenerateLevel();

		// Setup the start spline on the gameplay root as well so GetCurrentWaypoint etc doesn't return null.
		GameplayRoot liveData = gameObject.AddComponent<GameplayRoot>();
		// m_patrolSequence[0] is filled synchronously by GenerateLevel before LoadLevel's first
		// frame. Its spline is never queued in m_patrolSplines, so this is where it is handed out.
		liveData.StartGameSpline = m_patrolSequence[ 0 ].Spline;
	}
	
	public void Process()
	{
		if( m_isInitialised )
		{	
			Player localPlayer = Game.GetInstance().GetPlayer();
			if (localPlayer == null)
			{
				return;
			}
			
			GameSplineTracker splineTracker = localPlayer.GetSplineTracker();
			
			if (splineTracker == null)
			{
				return;
			}
			
			// If you reach the end of a spline, set the spline to the next one
			if( splineTracker.EndReached() )
			{
				GameSpline nextSpline = null;
				// Once the queue is empty, the last spline is kept and reaching its end changes
				// nothing.
				if( m_patrolSplines.Count > 0 )
				{
					nextSpline = m_patrolSplines.Dequeue();
				}

				GameSpline currentSpline = localPlayer.GetSpline();
				if( currentSpline != null && nextSpline != null )
				{
					GameSplineControlPoint finalPoint = localPlayer.GetSpline().GetControlPoint( localPlayer.GetFurthestSplinePointPassed() );
					GameSplineControlPoint startPoint = nextSpline.GetControlPoint( 0 );

					// Snaps the next spline's first control point onto the furthest point passed
					// on the current spline, so the player carries on without a jump where
					// sections meet.
					startPoint.m_vPos = finalPoint.m_vPos;

					Game.GetInstance().GetPlayer().SetGameSpline( nextSpline, true, 0 );
				}
			}
		}
	}
	
	#endregion
	
	#region Private Member Functions

	/// Generates a level sequence entirely from list prefabs and starts LoadLevel.
	/// currently the order is fixed to -> Section 1 (Level Start) -> Random middle list selection -> Level End
	void GenerateLevel()
	{
		s_lightmapData.Clear();
		s_lightmapOffsets.Clear();
		m_availableGameplays.Clear();
		m_lightProbeData = LightmapSettings.lightProbes;

		// Get amounts of segments for our patrol so we can lay it out correctly
		int amountOfMiddleSections = m_sectionPrefabs.Count; // This acts as the only random pool of middle segments and is depleted when used

		// These inactive copies only register each section's gameplay variants. The sections
		// actually played are instantiated again below.
		GameObject basePrefabsHolder = new GameObject( "[BasePrefabs]" );
		for (int i = 0; i < m_startSectionPrefabs.Count; i++)
		{
			GameObject patrolSectionObj = Instantiate(m_startSectionPrefabs[i]);
			patrolSectionObj.transform.parent = basePrefabsHolder.transform;
			patrolSectionObj.SetActive( false );
			PatrolSection patrolSection = patrolSectionObj.GetComponent<PatrolSection>();
			// Start, middle and end sections share one dictionary keyed by EnvScene.
			// Dictionary.Add throws on a repeated key, so every registered section needs a
			// distinct EnvScene.
			m_availableGameplays.Add(patrolSection.EnvScene, patrolSection.m_gameplayVariants);
		}
		
		// All the middle sections.
		for (int i = 0; i < amountOfMiddleSections; i++)
		{
			GameObject patrolSectionObj = Instantiate(m_sectionPrefabs[i]);
			patrolSectionObj.transform.parent = basePrefabsHolder.transform;
			patrolSectionObj.SetActive( false );
			PatrolSection patrolSection = patrolSectionObj.GetComponent<PatrolSection>();
			patrolSection.AmountOfTimesUsed = 0;
			m_availableGameplays.Add(patrolSection.EnvScene, patrolSection.m_gameplayVariants);
		}
		
		for( int idx = 0; idx < m_endSectionPrefabs2.Count; idx++ )
		{
			// if special knight at the end, only add the ones that have ground melee
			bool kDoesSpecialKnightAtEndExist = m_eSpecialKnightAtEnd != EPatrolSpecialKnightType.None;
			// With no special knight every end module qualifies. With one, only modules flagged
			// m_containsGroundMelee qualify, because the knight comes from the end melee spawner.
			if( ( kDoesSpecialKnightAtEndExist && m_endSectionPrefabs2[ idx ].m_containsGroundMelee ) || ( !kDoesSpecialKnightAtEndExist ) )
			{
				GameObject patrolSectionObj = Instantiate( m_endSectionPrefabs2[ idx ].m_moduleObject );
				patrolSectionObj.transform.parent = basePrefabsHolder.transform;
				patrolSectionObj.SetActive( false );
				PatrolSection patrolSection = patrolSectionObj.GetComponent<PatrolSection>();
				m_availableGameplays.Add( patrolSection.EnvScene, patrolSection.m_gameplayVariants );
				// Stores an index into m_endSectionPrefabs2, not into the copies above, so the end
				// pick below instantiates a fresh module.
				m_endModuleIndexFulfillingRequirementToBeUsed.Add( idx );
			}
		}

		List<GameObject> selectableMiddleSectionsList = m_sectionPrefabs;

		// Decide length of "patrol" chain

		// Teaching section should always be 1
		int teachingSectionCount = 1;

		// How many random sections to we want to grab from the above pool?
		int midSectionCount = GetAmountOfMidSectionsNeeded();

		// Strongpoint should always be 1
		int strongPointSectionCount = 1;

		// How many sections will be in our patrol?
		m_sectionsLong = (teachingSectionCount + midSectionCount + strongPointSectionCount);

		// Go through and combine the sections we've calculated together
		for (int i = 0; i < m_sectionsLong; i++)
		{
			if (i == 0)
			{
				int randomStartSectionIndex = m_seededRandom.Range(0, m_startSectionPrefabs.Count);
				GameObject patrolSectionObj = Instantiate(m_startSectionPrefabs[randomStartSectionIndex]);
				PatrolSection patrolSection = patrolSectionObj.GetComponent<PatrolSection>();
				m_patrolSequence.Add(patrolSection);
				
			}
			else if (i < m_sectionsLong - 1)
			{
				int randomMiddleSectionIndex = m_seededRandom.Range(0, selectableMiddleSectionsList.Count);
				
				// Create the section
				GameObject patrolSectionObj = Instantiate(selectableMiddleSectionsList[randomMiddleSectionIndex]);
				PatrolSection patrolSection = patrolSectionObj.GetComponent<PatrolSection>();

				// Add it to sequence
				m_patrolSequence.Add(patrolSection);
				
				// Remove the section from the selection pool so it isn't used again
				selectableMiddleSectionsList.RemoveAt(randomMiddleSectionIndex);
			}
			else
			{
				int rndEndSectionIndex = 0;
				rndEndSectionIndex = this.m_endModuleIndexFulfillingRequirementToBeUsed[ m_seededRandom.Range( 0, m_endModuleIndexFulfillingRequirementToBeUsed.Count ) ];

				// Create the section
				GameObject patrolSectionObj = Instantiate( m_endSectionPrefabs2[ rndEndSectionIndex ].m_moduleObject );
				PatrolSection patrolSection = patrolSectionObj.GetComponent<PatrolSection>();

				// Add it to sequence
				m_patrolSequence.Add( patrolSection );
			}
		}
		
		StartCoroutine( "LoadLevel" );
	}
	
	// Iterate through the list of prefabs, instantiate them and position them seamlessly at the end of each previous spline.
	// yield until each patrol section has fully loaded itself before processing the next one.
	IEnumerator LoadLevel()
	{
		PatrolSection prevSection = null;

		// Objects registered through AddForStaticBatching before this coroutine starts are dropped
		// here. Registrations made while sections load are kept.
		m_staticBatchingList.Clear();

		for (int i = 0; i < m_patrolSequence.Count; ++i)
		{
			if (i > 0)
			{
				prevSection = m_patrolSequence[i - 1];
			}
			
			// Each Init receives the previous section, and the loop waits for each section to
			// finish before starting the next.
			m_patrolSequence[i].Init(prevSection, false);
			
			// Add the spline to the spline queue
			// We don't do this for the first spline
			if (i > 0)
			{
				// The first spline is the start spline given to GameplayRoot in Init. Process
				// dequeues only the splines that follow it.
				m_patrolSplines.Enqueue(m_patrolSequence[i].Spline);
			}
			
			// We've called init and it will init the prefab asynchronously, so now we wait
			// until it's ready, which we can check the member bool IsDoneLoading to check,
			// so we just yield until this is true rather than relying on an event back.
			while(!m_patrolSequence[i].IsDoneLoading)
			{
				yield return null;
			}
		}

		//  Enemies must be initialised after the patrol sections have
		//  been instantiated in LoadLevel(), so we've moved this here.
		InitSpawners();

		// Set the GameObjects we can't dynamically batch so they work with static batching in Unity
		GameObject staticBatchingRoot = new GameObject( "[StaticBatchingRoot]" );
		foreach( GameObject obj in m_staticBatchingList )
		{
			obj.transform.parent = staticBatchingRoot.transform;
		}

		// Glows have weird manu-positioned transforms that their parent is needed to display properly. Thus, capture 'em.
		PTCameraFacingGlow[] glows = staticBatchingRoot.GetComponentsInChildren<PTCameraFacingGlow>();
		GameObject tempGlowsParent = new GameObject( "[TempGlows]" );
		foreach( PTCameraFacingGlow g in glows )
		{
			// Glows are moved under a temporary parent across StaticBatchingUtility.Combine and
			// restored afterwards. The temporary parent is destroyed only after the restore.
			g.StoreParentBeforeBatching( tempGlowsParent.transform );
		}
    
		// We've saved a load of parents above, no'w let's batch 'em all together
		StaticBatchingUtility.Combine( staticBatchingRoot );

		// And let's restore those glow parents above
		foreach( PTCameraFacingGlow g in glows )
		{
			g.RestoreParentAfterBatching();
		}

		Destroy( tempGlowsParent );

		// We're done loading all patrol sections so we can declare that the patrol manager has fully loaded.
		m_isInitialised = true;

		// Restores the light probes captured at the start of GenerateLevel.
		LightmapSettings.lightProbes = m_lightProbeData;
	}
	
	private void InitSpawners()
	{
		// Set the enemies for the spawners in the patrol, using the enemy groups chosen for the faction.

		foreach (PatrolSection section in m_patrolSequence)
		{
			PatrolSpawner[] spawners = section.gameObject.GetComponentsInChildren<PatrolSpawner>();

			foreach (PatrolSpawner spawn in spawners)
			{
				//  If there is a special knight at the end of the patrol, the end melee spawner spawns it.
				if (spawn.SpawnerType == PatrolSpawnerTypes.Melee && m_eSpecialKnightAtEnd != EPatrolSpecialKnightType.None && (spawn.IsEndMelee))
				{
					if( m_eSpecialKnightAtEnd == EPatrolSpecialKnightType.CustomPlayer )
					{
						NPCKnight knight = Game.GetInstance().GetNPCKnight();
						if( knight != null )
						{
							// With no NPC knight available, this spawner is left uninitialised.
							spawn.InitWithGameObject( knight.gameObject );
						}
					}
					else
					{
						// CustomPlayer is handled above, so only RenegadeKnight or Demon reach
						// this call.
						string enemyName = GetSpecialKnightPrefabName( m_eSpecialKnightAtEnd );
						spawn.Init(enemyName);
					}
				}
				else
				{
					//  Grab the enemy for the individual spawner in the sequence
					string enemyName = GetRandomEnemyForSpawnerType(spawn.SpawnerType);
					spawn.Init(enemyName);
				}

				if( !m_isPeriodicChallenge )
				{
					int iFurthestLevelIndex = -1;
					iFurthestLevelIndex = GetIndexFurthestLevelUnlocked();

					// The chapter after the one holding the furthest unlocked level.
					GameDataChapter nextChapter = GameData.GetInstance().GetChapter( GameData.GetInstance().GetChapterFromLevel( iFurthestLevelIndex ) + 1 );
					if( spawn.SpawnerType == PatrolSpawnerTypes.Melee || spawn.SpawnerType == PatrolSpawnerTypes.Melee_APC )
					{
						// The early-patrol MeleeDef is applied only when the next chapter is
						// Chapter01 or Chapter02, and only to Melee and Melee_APC spawners.
						// Resources.Load returns null when no asset matches, and the command then
						// keeps its own param.
						if( nextChapter.GetID().Equals( "Chapter01" ) || nextChapter.GetID().Equals( "Chapter02" ) )
						{
							List<SpawnerWaypoint> lWaypoints = spawn.GetWaypoints();

							for( int iMeleeIndex = 0; iMeleeIndex < lWaypoints.Count; iMeleeIndex++ )
							{
								foreach( WaypointCommand command in lWaypoints[ iMeleeIndex ].lWaypointCommand )
								{
									if( command.eWaypointCommand == EWPCommand.Melee )
									{
										MeleeDef meleeDef = Resources.Load( "Assets/" + k_strMeleeDefOveride, typeof( ScriptableObject ) ) as MeleeDef;

										if( meleeDef != null )
										{
											command.oCommandObjParam = meleeDef;
										}
									}
								}
							}
						}
					}
				}
			}
		}
	}
	
	private void AddEnemyList( PatrolSpawnerGroupType spawnerGrpType, PatrolSpawnerTypes spawnerType, List<PatrolEnemyInfo> srcList, ref List<PatrolEnemyInfo> destList )
	{
		//  Init list
		if( destList == null )
		{
			destList = new List<PatrolEnemyInfo>();
		}

		// If this spawner type and its group is set to mandatory
		SpawnerGroupData eTypeData = m_enemySubGroupData[ spawnerGrpType ];
		if( eTypeData.m_alwaysSelectOne )
		{
			// If this is the only type we are interesting in selecting then save it away separately
			if( spawnerType == eTypeData.m_alwaysSelectType )
			{
				// Enemies of the group's m_alwaysSelectType go only into the priority pool, never
				// the general list. This lets InitEnemySubgroups guarantee exactly one of them
				// without picking it twice.
				if( m_priorityList[ ( int )spawnerGrpType ] == null )
				{
					m_priorityList[ ( int )spawnerGrpType ] = new List<PatrolEnemyInfo>();
				}
				// Add into a separate priority pool
				m_priorityList[ ( int )spawnerGrpType ].AddRange( srcList );
			}
			else
			{
				// Else add it to the general selection list
				destList.AddRange( srcList );
			}
		}
		else
		{
			destList.AddRange( srcList );
		}
	}
	
	private string GetRandomEnemyForSpawnerType( PatrolSpawnerTypes spawnerType )
	{
		// An empty cache is rebuilt on each call. A spawner type with no matching enemies rescans
		// its group every time and returns string.Empty without a draw.
		if( m_cachedSpawnerTypeEnemyNames[ ( int )spawnerType ] == null || m_cachedSpawnerTypeEnemyNames[ ( int )spawnerType ].Count == 0 )
		{
			m_cachedSpawnerTypeEnemyNames[ ( int )spawnerType ] = new List<string>();
			PatrolSpawnerGroupType eGroupType = m_spawnerTypeGroupMap[ spawnerType ];
			List<PatrolEnemyInfo> list = m_enemySubGroups[ ( int )eGroupType ];

			//  Get a random enemy from our selected list of enemies
			if( list != null && list.Count > 0 )
			{
				//  Find enemies of the spawner type, as the lists are common sets of enemies
				//  used for the assault/rocket/grenade/etc group, but look for type specific
				//  enemies too.  This way we don't need a different def for each type of enemy
				foreach( PatrolEnemyInfo info in list )
				{
					// Group lists mix several spawner types. For example, the Human group may hold
					// Assault and Rockets enemies, and a Human_Rockets spawner only gets the
					// Rockets ones.
					if( info.m_spawnerType == spawnerType )
					{
						m_cachedSpawnerTypeEnemyNames[ ( int )spawnerType ].Add( info.m_prefabName );
					}
				}
			}
		}

		if( m_cachedSpawnerTypeEnemyNames[ ( int )spawnerType ].Count > 0 )
		{
			// Each spawner call draws once from the seeded generator, so spawner order across
			// sections affects later picks.
			int iEnemyIndex = m_seededRandom.Range( 0, m_cachedSpawnerTypeEnemyNames[ ( int )spawnerType ].Count );
			return m_cachedSpawnerTypeEnemyNames[ ( int )spawnerType ][ iEnemyIndex ];
		}
		return string.Empty;
	}

	private string GetSpecialKnightPrefabName( EPatrolSpecialKnightType specialKnightType )
	{
		string specialKnightName = string.Empty;
		switch( specialKnightType )
		{
			case EPatrolSpecialKnightType.RenegadeKnight:
				specialKnightName = "Litany_Of_Destruction";
				break;
			case EPatrolSpecialKnightType.Demon:
				specialKnightName = "Bloodthirster_Patrol_Demon";
				break;
			case EPatrolSpecialKnightType.CustomPlayer:
				specialKnightName = "UNSUPPORTED";
				break;
			default:
				specialKnightName = "Litany_Of_Destruction";
				break;
		}
		return specialKnightName;
	}
	
	private void ResetLists( )
	{
		for( int i = 0; i < ( int )PatrolSpawnerGroupType.Count; i++ )
		{
			if( m_priorityList[ i ] != null )
			{
				m_priorityList[ i ].Clear();
			}
			if( m_enemySubGroups[ i ] != null )
			{
				m_enemySubGroups[ i ].Clear();
			}
		}

		for( int i = 0; i < ( int )PatrolSpawnerTypes.Count; i++ )
		{
			if( m_cachedSpawnerTypeEnemyNames[ i ] != null )
			{
				m_cachedSpawnerTypeEnemyNames[ i ].Clear();
			}
		}
	}

	private bool GetAttackTypesForWeapons( ref AttackType carapaceType, ref AttackType gunType, ref AttackType cannonType, ref AttackType meleeType )
	{
		Inventory playerInventory = GameData.GetInstance().GetInventory();
		InventoryItem IT_Carapace = playerInventory.GetEquippedItem( ItemSlot.Weapon_Carapace );
		InventoryItem IT_Cannon = playerInventory.GetEquippedItem( ItemSlot.Weapon_Cannon );
		InventoryItem IT_Gun = playerInventory.GetEquippedItem( ItemSlot.Weapon_Gun );
		InventoryItem IT_Melee = playerInventory.GetEquippedItem( ItemSlot.Weapon_Melee );

		// Any subtype not matched below keeps these defaults.
		const AttackType defCarapaceType = AttackType.RocketLauncher;
		const AttackType defGunType = AttackType.Stubber;
		const AttackType defCannonType = AttackType.BattleCannon;
		const AttackType defMeleeType = AttackType.Chainsword;

		// By default it is set to the following
		carapaceType = defCarapaceType;
		gunType = defGunType;
		cannonType = defCannonType;
		meleeType = defMeleeType;

		// Returns if the user has a carapace weapon equipped
		bool kCheckCarapace = ( IT_Carapace != null );
		
		// Cannon, gun and melee slots are read without a null check, so each must hold an item.
		// Only the carapace slot may be empty, and the return value reports whether it is filled.
		if( kCheckCarapace )
		{
			ItemSubType weaponID = IT_Carapace.GetSubType();
			{
				if( weaponID == ItemSubType.AutoCannon )
				{
					carapaceType = AttackType.AutoCannon;
				}

				if( weaponID == ItemSubType.MissileLauncher )
				{
					carapaceType = AttackType.MissileLauncher;
				}
			}
		}

		// Cannon switching
		ItemSubType weaponID2 = IT_Cannon.GetSubType();
		
		if( weaponID2 == ItemSubType.ThermalCannon )
		{
			cannonType = AttackType.ThermalCannon;
		}

		if( weaponID2 == ItemSubType.GatlingCannon )
		{
			cannonType = AttackType.GatlingCannon;
		}
		
		// Gun switching
		ItemSubType weaponID3 = IT_Gun.GetSubType();
		
		if( weaponID3 == ItemSubType.Melta )
		{
			gunType = AttackType.MeltaGun;
		}
		else if( weaponID3 == ItemSubType.Graviton )
		{
			gunType = AttackType.Graviton;
		}

		// Melee switching
		ItemSubType weaponID4 = IT_Melee.GetSubType();
		
		if( weaponID4 == ItemSubType.PowerFist )
		{
			meleeType = AttackType.PowerFist;
		}
		return kCheckCarapace;
	}

	private void SortEnemiesForLoadout( ref List<PatrolEnemyInfo> enemyList )
	{
		//  Don't sort melee enemies
		if( m_spawnerTypeGroupMap[enemyList[0].m_spawnerType] == PatrolSpawnerGroupType.Melee )
		{
			return;
		}

		//  Make sure our attack types are up to date and valid
		AttackType carapaceType = AttackType.RocketLauncher;
		AttackType gunType = AttackType.Stubber;
		AttackType cannonType = AttackType.BattleCannon;
		AttackType meleeType = AttackType.Chainsword;
		
		//  Whether a carapace weapon is equipped
		bool isCarapaceValidWeapon = GetAttackTypesForWeapons( ref carapaceType, ref gunType, ref cannonType, ref meleeType );

		foreach( PatrolEnemyInfo enemy in enemyList )
		{
			ArmorDef armor = enemy.m_armorDef;

			// Calculate score of weapons to prefer
			enemy.m_weaponScore = armor.Resistances[ ( int )gunType ] + armor.Resistances[ ( int )cannonType ];

			// Only use the carapace if it is unlocked
			if( isCarapaceValidWeapon )
			{
				enemy.m_weaponScore += armor.Resistances[ ( int )carapaceType ];
			}
		}

		//  Sort them based on their score (resistance to certain weapons)
		enemyList.Sort( s_comparisonFunc );

		//  Don't want them spawning at far too much of a disadvantage
		if( isCarapaceValidWeapon && enemyList[0].m_weaponScore <= 1.5f || !isCarapaceValidWeapon && enemyList[0].m_weaponScore <= 0.8f )
		{
			enemyList.Clear();
		}
	}
	
	private void InitEnemySubgroups()
	{
		// Clears earlier picks and cached names so a reinit doesn't mix in old enemies.
		ResetLists();

		List<PatrolEnemyInfo>[] prioritisedList = new List<PatrolEnemyInfo>[ ( int )PatrolSpawnerGroupType.Count ];
		
		// Get the furthest completed level
		string strLevelFurthestCompleted = GetLevelIDFurthestCompleted();
		
		// Add all the potential enemies to the priority sub group
		for( int i = 0; i < ( int )PatrolSpawnerTypes.Count; ++i )
		{
			PatrolSpawnerTypes spawnerType = ( PatrolSpawnerTypes )i;

			List<PatrolEnemyInfo> potentialEnemyList = new List<PatrolEnemyInfo>();

			if( m_isPeriodicChallenge )
			{
				// If it's a periodic the list should be sorted based on the player's score weightings
				potentialEnemyList = m_activeEnemyDef.GetPotentialEnemyNames( spawnerType, false, string.Empty );
				if( potentialEnemyList != null && potentialEnemyList.Count > 0 )
				{
					SortEnemiesForLoadout( ref potentialEnemyList );
				}
			}
			else
			{
				// whether the enemy def's esoteric markup is checked against the player's progression
				bool kCheckEsotericMarkup = true;

				potentialEnemyList = m_activeEnemyDef.GetPotentialEnemyNames( spawnerType, kCheckEsotericMarkup, strLevelFurthestCompleted );
			}

			// Determine the spawnergroup type we want, based on the spawner type (eg. Human or Vehicle or Melee)
			PatrolSpawnerGroupType groupType = m_spawnerTypeGroupMap[ spawnerType ];

			// Add all the enemies from the spawner type list to the group with satisfy most the groups requirements
			AddEnemyList( groupType, spawnerType, potentialEnemyList, ref prioritisedList[ ( int )groupType ] );
		}

		// Go through all the priority lists for the groups we will be randomly choosing and pick how many we get to choose from
		for( int i = 0; i < ( int )PatrolSpawnerGroupType.Count; i++ )
		{
			List<PatrolEnemyInfo> groupPotentialList = prioritisedList[ i ];

			int iEnemiesAlreadySet = 0;

			// Always select one from the priority list of this group
			if( m_priorityList[ i ] != null && m_priorityList[ i ].Count > 0 )
			{
				int choice = m_seededRandom.Range( 0, m_priorityList[ i ].Count );

				if( m_enemySubGroups[ i ] == null )
				{
					m_enemySubGroups[ i ] = new List<PatrolEnemyInfo>();
				}
				m_enemySubGroups[ i ].Add( m_priorityList[ i ][ choice ] );
				++iEnemiesAlreadySet;
			}

			if( groupPotentialList != null && groupPotentialList.Count > 0 )
			{
				// Make a copy of the list of enemies we're choosing from for this subgroup
				List<PatrolEnemyInfo> potentialList = new List<PatrolEnemyInfo>( groupPotentialList );

				// Determine how many of this spawner type we should be picking
				int iEnemiesToChoose = m_enemySubGroupData[ ( PatrolSpawnerGroupType )i ].m_numToChoose - iEnemiesAlreadySet;

				// Dont want to perform an enemy choice that will throw an out of array index error - how many could there be left to choose from?
				iEnemiesToChoose = Math.Min( potentialList.Count, iEnemiesToChoose );

				for( int j = 0; j < iEnemiesToChoose; ++j )
				{
					PatrolEnemyInfo selectedEnemy;

					if( m_isPeriodicChallenge )
					{
						// choose from the top of the list (the worst weapon match)
						selectedEnemy = potentialList[ 0 ];
						potentialList.Remove( selectedEnemy );
					}
					else
					{
						// Pick an enemy from the patrol type
						int selection = m_seededRandom.Range( 0, potentialList.Count );
						selectedEnemy = potentialList[ selection ];
						potentialList.Remove( selectedEnemy );
					}
					
					// Picks are removed from the copy, so a duplicate arises only if the source
					// list holds the same entry twice. A skipped pick still counts towards
					// iEnemiesToChoose.
					if( m_enemySubGroups[ i ] == null || !m_enemySubGroups[ i ].Contains( selectedEnemy ) )
					{
						//  Add it to the list
						if( m_enemySubGroups[ i ] == null )
						{
							m_enemySubGroups[ i ] = new List<PatrolEnemyInfo>();
						}
						m_enemySubGroups[ i ].Add( selectedEnemy );
					}
				}
			}
		}
	}
	
	private int GetIndexFurthestLevelUnlocked()
	{
		int fratIndex;
		if (m_debugPatrol)
		{
			// A debug patrol uses the index one past its debug max level.
			fratIndex = GameData.GetInstance().GetLevelIndexByID(m_debugProgressionMaxLevel) + 1;
		}
		else
		{
			fratIndex = GameData.GetInstance().GetLevelIndexByID(GameDataUnlocking.GetLevelIDFurthestUnlocked());
		}

		return fratIndex;
	}
	
	
	private string GetLevelIDFurthestCompleted()
	{
		if ( m_debugPatrol )
		{
			return m_debugProgressionMaxLevel;
		}
		
		return GameDataUnlocking.GetLevelIDFurthestCompleted();
	}

	// Used by the enemy def to check progression
	public string GetDebugProgressionMaxLevelID()
	{
		return m_debugProgressionMaxLevel;
	}

	// Used by the enemy def to check progression
	public bool isDebugPatrol()
	{
		return m_debugPatrol;
	}
	
	private int GetAmountOfMidSectionsNeeded()
	{
		// Default to 1 mid section of the path
		int midSectionsCount = 1;
		
		// Periodic patrols always use 2 and make no draw here.
		if (m_isPeriodicChallenge)
		{
			// Periodic patrols use 2 mid-sections
			midSectionsCount = 2;
		}
		else
		{
			// Find the current chapter to base the number of middle sections of the path.
			int iFurthestLevelIndex = -1;
			iFurthestLevelIndex = GetIndexFurthestLevelUnlocked();
			
			// Setup with next Chapter
			GameDataChapter nextChapter = GameData.GetInstance().GetChapter(GameData.GetInstance().GetChapterFromLevel(iFurthestLevelIndex)+1);

			if ( nextChapter.GetID().Equals( "Chapter01" ) )
			{
				// A chance of exactly 0 returns 1 without a draw. Switching a chance between 0 and
				// any other value therefore shifts every later seeded pick for that seed. With a
				// chance of 0.25, a draw of 0.2 gives 2 mid sections and a draw of 0.7 gives 1.
				if( CoreValues.Get().Patrols.TwoMidSectionCountChanceChapter1 == 0.0f )
					midSectionsCount = 1;
				else
					midSectionsCount = (m_seededRandom.Range( 0.0f, 1.0f ) <= CoreValues.Get().Patrols.TwoMidSectionCountChanceChapter1 ? 2 : 1);
			}
			else if ( nextChapter.GetID().Equals( "Chapter02" ) )
			{
				if( CoreValues.Get().Patrols.TwoMidSectionCountChanceChapter2 == 0.0f )
					midSectionsCount = 1;
				else
					midSectionsCount = (m_seededRandom.Range( 0.0f, 1.0f ) <= CoreValues.Get().Patrols.TwoMidSectionCountChanceChapter2 ? 2 : 1);
			}
			else if ( nextChapter.GetID().Equals( "Chapter03" ) )
			{
				if( CoreValues.Get().Patrols.TwoMidSectionCountChanceChapter3 == 0.0f )
					midSectionsCount = 1;
				else
					midSectionsCount = (m_seededRandom.Range( 0.0f, 1.0f ) <= CoreValues.Get().Patrols.TwoMidSectionCountChanceChapter3 ? 2 : 1);
			}
			else if ( nextChapter.GetID().Equals( "Chapter04" ) )
			{
				if( CoreValues.Get().Patrols.TwoMidSectionCountChanceChapter4 == 0.0f )
					midSectionsCount = 1;
				else
					midSectionsCount = (m_seededRandom.Range( 0.0f, 1.0f ) <= CoreValues.Get().Patrols.TwoMidSectionCountChanceChapter4 ? 2 : 1);
			}
			else if ( nextChapter.GetID().Equals( "Chapter05" ) )
			{
				if( CoreValues.Get().Patrols.TwoMidSectionCountChanceChapter5 == 0.0f )
					midSectionsCount = 1;
				else
					midSectionsCount = (m_seededRandom.Range( 0.0f, 1.0f ) <= CoreValues.Get().Patrols.TwoMidSectionCountChanceChapter5 ? 2 : 1);
			}
			else if ( nextChapter.GetID().Equals( "Chapter06" ) )
			{
				if( CoreValues.Get().Patrols.TwoMidSectionCountChanceChapter6 == 0.0f )
					midSectionsCount = 1;
				else
					midSectionsCount = (m_seededRandom.Range( 0.0f, 1.0f ) <= CoreValues.Get().Patrols.TwoMidSectionCountChanceChapter6 ? 2 : 1);
			}
			else if ( nextChapter.GetID().Equals( "Chapter07" ) )
			{
				if( CoreValues.Get().Patrols.TwoMidSectionCountChanceChapter7 == 0.0f )
					midSectionsCount = 1;
				else
					midSectionsCount = (m_seededRandom.Range( 0.0f, 1.0f ) <= CoreValues.Get().Patrols.TwoMidSectionCountChanceChapter7 ? 2 : 1);
			}
			else
			{
				// Chapter 8 and beyond
				if( CoreValues.Get().Patrols.TwoMidSectionCountChanceChapter8Plus == 0.0f )
					midSectionsCount = 1;
				else
					midSectionsCount = (m_seededRandom.Range( 0.0f, 1.0f ) <= CoreValues.Get().Patrols.TwoMidSectionCountChanceChapter8Plus ? 2 : 1);
			}
		}
		
		return midSectionsCount;
	}

	public void AddForStaticBatching( GameObject obj )
	{
		m_staticBatchingList.Add( obj );
	}

	public static void OnLevelExit()
	{
	}

	public PatrolGamePlay GetRandomGameplay(string envSceneName)
	{
		List<PatrolGamePlay> gamePlayList = new List<PatrolGamePlay>();

		foreach (KeyValuePair<string, List<PatrolGamePlay>> kvp in m_availableGameplays)
		{
			if (envSceneName == kvp.Key)
			{
				gamePlayList = kvp.Value;
				break;
			}
		}

		// The list here is the stored one, so removing the pick hands out each variant at most
		// once per environment. Callers need GetGameplayCount(envSceneName) above 0, since an
		// empty or unknown scene leaves nothing to index.
		int randomId = m_seededRandom.Range(0, gamePlayList.Count);
		PatrolGamePlay randomGameplay = gamePlayList[randomId];
		gamePlayList.Remove(randomGameplay); 

		return randomGameplay;
	}

	public int GetGameplayCount(string envSceneName)
	{
		List<PatrolGamePlay> gamePlayList = new List<PatrolGamePlay>();
		
		foreach (KeyValuePair<string, List<PatrolGamePlay>> kvp in m_availableGameplays)
		{
			if (envSceneName == kvp.Key)
			{
				gamePlayList = kvp.Value;
				break;
			}
		}
		
		return gamePlayList.Count;
	}

	public static int GetLightmapOffset(string envName)
	{
		if (s_lightmapOffsets.ContainsKey(envName))
		{
			return s_lightmapOffsets[envName];
		}

		// Also returned when envName was never registered.
		return 0; // Default offset
	}

	public static void AddLightMaps(string envName, string facingDir, string strID)
	{
		// The offset is the count before appending. For example, a first section with 3 maps gets
		// 0 and the next gets 3. Dictionary.Add throws if strID is registered twice; GenerateLevel
		// clears both statics per patrol.
		s_lightmapOffsets.Add(strID, s_lightmapData.Count);

		string path = "Patrol Resources/" + envName + "/Light Maps/" + facingDir;

		object[] lightMaps = Resources.LoadAll(path, typeof(Texture2D));
		LightmapData[] lightMapData = new LightmapData[lightMaps.Length];

		for (int i = 0; i < lightMaps.Length; ++i)
		{
			lightMapData[i] = new LightmapData();
			lightMapData[i].lightmapColor = lightMaps[i] as Texture2D;
		}

		AppendNewLightMapData(lightMapData);
	}

	public static void AppendNewLightMapData(LightmapData[] appendLightmapData)
	{
		// NOTE: lightmap data is ADDED not overwritten.
		LightmapData[] existingLightMapData = s_lightmapData.ToArray();
		s_lightmapData.AddRange(appendLightmapData);

		// Append to the array if it needs to be longer
		int arrayLength = existingLightMapData.Length + appendLightmapData.Length;

		LightmapData[] newLightmapData = new LightmapData[arrayLength];
		for (int i = 0; i < existingLightMapData.Length; ++i)
		{
			newLightmapData[i] = existingLightMapData[i];
		}

		int x = 0;
		for (int i = existingLightMapData.Length; i < arrayLength; ++i, ++x)
		{
			newLightmapData[i] = appendLightmapData[x];
		}

		LightmapSettings.lightmaps = newLightmapData;
	}

	public int GetSoftCurrencyReward()
	{
		return m_softCurrencyReward;
	}

	public List<GameSpline> GetGameSplines()
	{
		List<GameSpline> gameSplines = new List<GameSpline>();
		// In play order, start section first.
		foreach (PatrolSection section in m_patrolSequence)
		{
			gameSplines.Add(section.Spline);
		}

		return gameSplines;
	}

	public void OnRestartedFromCheckpoint( GameSpline startSpline )
	{
		// Dequeues up to and including startSpline, so the next spline handed out is the one after
		// it. A spline no longer queued, such as the start spline, leaves the queue unchanged.
		if( m_patrolSplines.Contains( startSpline ) )
		{
			GameSpline tempSpline = null;
			do
			{
				tempSpline = m_patrolSplines.Dequeue();
			}while( tempSpline != startSpline );
		}
	}

	public int GetTestSeed()
	{
		return 0;
	}

	public List<GameSpline> GetAllGameSplines()
	{
		List<GameSpline> gameSplines = new List<GameSpline>();
		foreach (PatrolSection section in m_patrolSequence)
		{
			gameSplines.Add(section.Spline);
		}

		return gameSplines;
	}
	
	#endregion
}
