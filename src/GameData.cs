/*
 * Holds the game's single shared state object: it reads the mission, chapter, unlock, tip and
 * patrol-environment tables from the GameData XML, owns every player-data subsystem, and persists
 * them through one cloud-backed key/value store. The constructor fixes the start-up order:
 * subsystems are created, the XML tables are parsed and linked by level index, other XML resources
 * and managers are initialised, and only then is the save loaded, so every load handler and level
 * already exists. Saving happens either at once or later through a request flag, and is refused
 * until the first load completes. Prologue and periodic-challenge runs swap in a temporary knight
 * state that EndLoadoutSwapState must undo. A family of Suggest methods walks the chapters in
 * order to recommend missions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

public class GameData
{
    /// <summary>
    /// Features whose availability comes from Access entries in the GameData XML. Enum.Parse
    /// matches the enum names against the Feature attribute, and NumOf must stay last because it
    /// sizes m_featureUnlocksAt, where each member's integer value is its slot.
    /// </summary>
    public enum FeatureAccess
    {
        Customisation,
        Wargear,
        BackOutOfMissionDetails,
        DetailedEquip,
        Crafting,
        FullCrafting,
        OtherWargearButtons,
        CraftingUpgrade,
        SupplyRun,
        Scrapping,
        Quests,
        DailyChallenge,
        Patrols,
        Codex,
        Consumables,
        IntegrityDegradation,
        News,
        SubMissionsSlot1,
        SubMissionsSlot2,
        SubMissionsSlot3,
        SubMissionsSlot4,
        Multiplayer,
        SpecialOfferPanel,
        Leaderboards,
        LootDrops,
        HomeFacebookButton,
        DailyRewards,
        RecommendedUpper,
        RecommendedLower,
        NumOf,
    }

    /// <summary>
    /// Index of a story chapter in m_chapters (the Chapter order of the GameData XML, patrols
    /// left out; 0 is the prologue).
    /// </summary>
    public enum eChapterType
    {
        /// <summary>
        /// ForceEquipRecommendedItemsForCurrentChallenge uses this to pick m_chapters[1], whose
        /// missions are played without a carapace weapon.
        /// </summary>
        ENEMY_WITHIN = 1,
    }

    /// <summary>
    /// Set at the very start of the constructor, so any GetInstance call made during construction
    /// returns this object instead of building a second one, which the assert would reject.
    /// </summary>
    static private GameData s_instance = null;

    public const string c_filename = "savedata.dat";
    /// <summary>
    /// Written as SaveVersion on every save. OnLoadSuccess clears any store whose SaveVersion
    /// differs, so changing this value discards every existing save.
    /// </summary>
    private const int SAVEDATA_VERSION = 15;

    /// <summary>
    /// Sentinel for m_periodicChallengeTestSeed meaning no forced seed.
    /// </summary>
    public const int NO_PC_TEST_SEED = -1;

    /// <summary>
    /// Story chapters in XML order, without the patrol chapter. The Suggest methods and
    /// GetChapterFromLevel treat index 0 as the prologue and either start at 1 or subtract one.
    /// </summary>
    private List<GameDataChapter> m_chapters = new List<GameDataChapter>();
    /// <summary>
    /// Every level in XML order. A position in this list is the level index stored in chapters and
    /// in the unlock arrays and returned by the Suggest methods, so reordering Level entries
    /// changes every such index.
    /// </summary>
    private List<GameDataLevel> m_levels = new List<GameDataLevel>();
    List<GameDataPatrolEnvironment> m_patrolEnvironments = new List<GameDataPatrolEnvironment>();
    List<GameDataLoadingTip> m_loadingTips = new List<GameDataLoadingTip>();
    List<GameDataLoadingTip> m_multiplayerTips = new List<GameDataLoadingTip>();

    private GameDataLevel m_selectedLevel;
    private GameDataChallenge m_selectedChallenge;
    /// <summary>
    /// The chapter that reports itself as a patrol chapter; if the XML has several, LoadXml keeps
    /// the last one read.
    /// </summary>
    private GameDataChapter m_patrolChapter;

    private GameDataLevelling m_levellingData; // XP stuff (read only data)
    private GameDataPlayer m_playerData;
    private GameDataMultiplayer m_multiplayerData;
    private GameDataStatTracker m_statTracker;
    private GameDataWargear m_wargearData;
    private GameDataCrafting m_craftingData;
    private GameDataPeriodicChallengeBase m_activePeriodicChallenge;
    private PeriodicChallengeCollection m_periodicChallengeCollection;

    private GameDataSimpleCollectionsManager m_sCollectionsData;
    private GameDataConsumables m_consumablesData;
    private GameDataTutorials m_tutorialsData;
    private GameDataFailureTips m_failureTips;
    private GameDataNotifications m_notifications;
    private GameDataAdvertising m_advertisingData;

    private ScoreDefs m_scoreDefs;
    private UnlockDefs m_unlockDefs;

    private Inventory m_inventory;
    private ItemGenerator m_itemGenerator;
    private KnightState m_mainKnightState;
    private KnightState m_activeKnightState; // Used in loadout swaps. m_playerData->m_curKnightState is used to store number values.
    private RewardSystem m_rewardSystem;
    private QuestSystem m_questSystem;
    private GameDataSettings m_settings;

    /// <summary>
    /// Replaced with a new object by each LoadGame. It stays null until the constructor's LoadGame
    /// runs, which ShouldShowOneTimeToolTip checks for.
    /// </summary>
    private PTCloudSaveKeyValueStore m_saveData;
    private bool m_loadedOK = false;
    private bool m_resetGameData = false;
    /// <summary>
    /// Set by RequestSaveGame and cleared only at the end of a completed SaveGameNow, so a save
    /// refused before loading finishes stays pending.
    /// </summary>
    private bool m_bNeedsToSave = false;
    /// <summary>
    /// Set when the loaded FeaturesVersion belongs to an older thousand-block than the running
    /// version. Only ClearDisplayNewFeatures clears it; a later load never does.
    /// </summary>
    private bool m_displayNewFeatures = false;

    private FreebladeIAPs m_FreebladeIAPs;

    /// <summary>
    /// Debug switches that SaveGameNow persists under Debug.* keys. OnLoadSuccess reads them back
    /// but then forces most of them to false.
    /// </summary>
    public bool AutoLoadoutEnabled = false;
    public bool WargearCheatButtonsEnabled = false;
    public bool InterventionsDisabled = false;
    public bool FakeMissionsEnabled = false;
    public bool MeleeDebugTextEnabled = false;
    public bool PatrolUnitDespawnAssertEnabled = false; // For debug
    public bool HideHUD = false;
    public bool ShowFPS = false;

    public bool ShowGameplaySafezone = false;

    public bool ShowMPDevMenu = false;

    private bool m_prologueActive = false;
    private bool m_periodicChallengeActive = false;
    /// <summary>
    /// Forced seed for generating periodic challenges. EndLoadoutSwapState resets it when a
    /// periodic challenge ends.
    /// </summary>
    private int m_periodicChallengeTestSeed = NO_PC_TEST_SEED;
    private bool m_haveBeenInFrontEnd;

    /// <summary>
    /// Number of initial patrol setups done, persisted as Patrol.InitialPatrolSetupCount.
    /// </summary>
    private int m_initialPatrolSetupCount = 0;

    /// <summary>
    /// Load and save callbacks run in registration order against the shared store.
    /// RegisterSaveGameHandlers ignores nulls and delegates already present, and CreateDefault
    /// empties both lists before re-registering the built-in pairs.
    /// </summary>
    private List<Action<RenleRen>> m_loadHandlers = new List<Action<RenleRen>>();
    private List<Action<RenleRen>> m_saveHandlers = new List<Action<RenleRen>>();
    /// <summary>
    /// True while a temporary knight state replaces the main one for the prologue or a periodic
    /// challenge. BeginPrologue and BeginPeriodicChallenge set it; EndLoadoutSwapState restores the
    /// main state and clears it.
    /// </summary>
    private bool m_loadoutSwapStateActive = false;

    // Stuff for unlocking features via XML.
    private int[] m_featureUnlocksAt; // indices correspond to FeatureAccess.
    private int[] m_itemSubTypeUnlocksAt; // indices correspond to ItemSubType.

    // Flags to speed up navigation after certain types of mission have been played.
    private bool m_justPlayedStory = false;
    private bool m_justPlayedPatrol = false;
    private bool m_justPlayedMultiplayer = false;

    /// <summary>
    /// Time of the last new-version prompt. SaveGameNow does not write it, so each session starts
    /// with a time far in the past and the first check passes the four-hour gate.
    /// </summary>
    DateTime m_lastNewVersionNotificationTime = new DateTime(2000, 1, 1);

    /// <summary>
    /// Gate for SaveGameNow; it becomes true only at the end of OnLoadSuccess.
    /// </summary>
    private bool m_hasCompletedLoading = false;

    //--------------------------------------------------
    //--------------------------------------------------
    public GameData()
    {
        // The order is fixed. QuestsData is initialised before CreateDefault builds the
        // subsystems. CreateDefault allocates the unlock arrays that LoadXml fills, and
        // SetUpChapters needs the parsed levels. LoadGame comes last, so every handler and level
        // exists before save values are applied.
        PTUtil.MyAssert(s_instance == null, "Only one instance of GameData allowed!");
        s_instance = this;

        PTXmlResourceContainer.Load("QuestsData");
        QuestsData.Init();
        CreateDefault();

        // Read data values from the XMLResources
        PTXmlResourceContainer.Load("CoreValues");
        CoreValues.Init();

        // Read game data
        LoadXml();
        SetUpChapters();

        PTXmlResourceContainer.Load("InterventionData");
        PTInterventionSystem.Init((InterventionData)PTXmlResources.Instance.Find("InterventionData"));

        PTXmlResourceContainer.Load("InAppPurchases");
        m_FreebladeIAPs = (FreebladeIAPs)PTXmlResources.Instance.Find("InAppPurchases");
        m_FreebladeIAPs.Initialise();

        AchievementManager.GetInstance().Init();
        LeaderboardManager.GetInstance().Init();
        DDNACampaignManager.GetInstance().Init();
        
        PTXmlResourceContainer.Load("ScoreDefs");
        m_scoreDefs = (ScoreDefs)PTXmlResources.Instance.Find("ScoreDefs");

        PTXmlResourceContainer.Load("UnlockDefs");
        m_unlockDefs = (UnlockDefs)PTXmlResources.Instance.Find("UnlockDefs");

        PTXmlResourceContainer.Load("CodexData");
        PTXmlResourceContainer.Load("SupplyDropsData");
        SupplyDropsData.Init();

        PTXmlResourceContainer.Load("AdvertisingData");
        AdvertisingData.Init();

        PTCloudFile.Init();

        // CreateDefault creates m_sCollectionsData, so this Init must come after it;
        // ResetToDefaults repeats the same call.
        m_sCollectionsData.Init();

        // Loads without a reset. This also runs every registered load handler and marks loading
        // complete, which allows SaveGameNow to write.
        LoadGame(false, false);

        // Keeps the multiplayer data pointing at the current Multiplayer periodic challenge
        // whenever the collection refreshes.
        GetPeriodicChallengeCollection().SubscribeToPCRefreshed(OnPeriodicChallengesRefreshed);
    }

    public FreebladeIAPs IAPCollection { get { return m_FreebladeIAPs; } }

    //--------------------------------------------------
    //--------------------------------------------------
    static public GameData GetInstance()
    {
        // Lazily builds the singleton on first use. While the constructor runs, s_instance is
        // already set, so calls made during construction get the partly built object.
        if (s_instance == null)
        {
            s_instance = new GameData();
        }

        return s_instance;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    static public bool IsInitialised()
    {
        // Reports whether the singleton exists without creating it, unlike GetInstance. It also
        // returns true while the constructor is still running.
        if (s_instance == null)
        {
            return false;
        }

        return true;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    void CreateDefault()
    {
        // Resets memory to a blank game. It empties the XML-derived lists and the handler lists,
        // re-registers the built-in handlers and replaces every subsystem with a new instance.
        // Code that kept a reference to an old subsystem still holds the old object afterwards.
        m_chapters.Clear();
        m_levels.Clear();
        m_patrolEnvironments.Clear();
        m_loadingTips.Clear();
        m_loadHandlers.Clear();
        m_saveHandlers.Clear();

        // These two pairs are registered first, so on load and on save they run before any handler
        // registered later.
        RegisterSaveGameHandlers(PTFacebookInterface.GetInstance().Load, PTFacebookInterface.GetInstance().Save);
        RegisterSaveGameHandlers(PTIAPs.GetInstance().Load, PTIAPs.GetInstance().Save);

        m_itemGenerator = new ItemGenerator();
        m_inventory = new Inventory();
        m_mainKnightState = new KnightState();
        // Both fields start as the same object; the swap methods only replace m_activeKnightState.
        m_activeKnightState = m_mainKnightState;
        m_levellingData = new GameDataLevelling();
        m_playerData = new GameDataPlayer();
        m_wargearData = new GameDataWargear();
        m_multiplayerData = new GameDataMultiplayer();
        m_sCollectionsData = new GameDataSimpleCollectionsManager();
        m_statTracker = new GameDataStatTracker();
        m_craftingData = new GameDataCrafting();
        m_settings = new GameDataSettings();
        m_periodicChallengeCollection = new PeriodicChallengeCollection();
        m_consumablesData = new GameDataConsumables();
        m_tutorialsData = new GameDataTutorials();
        m_failureTips = new GameDataFailureTips();
        m_notifications = new GameDataNotifications();
        m_advertisingData = new GameDataAdvertising();
        m_rewardSystem = new RewardSystem();
        m_questSystem = new QuestSystem();

        // The arrays start zeroed, so a feature or subtype with no Access entry unlocks with level
        // index 0. An UnlockAt ID that matches no level stores -1, which IsAccessibleByLevel
        // treats as never unlocked.
        m_featureUnlocksAt = new int[(int)FeatureAccess.NumOf];
        m_itemSubTypeUnlocksAt = new int[(int)ItemSubType.Count];

        Analytics.GetCastedInstance().RegisterSaveGameHandler();
        ServerRewardManager.GetInstance(); // This will ensure the special rewards save handler is also registered

        PTCollectablesManager.Init();
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public void LoadGame(bool resetGameData = false, bool fromSaveSyncDialog = false)
    {

        // Each call replaces the store object, so anything that got the previous one from
        // GetSaveData keeps the old instance.
        m_saveData = new PTCloudSaveKeyValueStore(GameData.c_filename);
        m_loadedOK = m_saveData.Load();
        // OnLoadSuccess reads this flag, and it is not reset afterwards. A later OnLoadSuccess
        // from OnSetUseCloudData therefore sees the value passed to the most recent LoadGame.
        m_resetGameData = resetGameData;

        // Goes on to OnLoadSuccess whatever Load returned.
        OnLoadSuccess();

    }

    //--------------------------------------------------
    //--------------------------------------------------
    public void OnSetUseCloudData(bool useCloudData)
    {
        // Switches the store's data source. When switching to cloud data, the values are applied
        // again through OnLoadSuccess, and if the front end exists the Home screen and player
        // knight are refreshed to match. In both cases the current state is then written with
        // SaveGameNow.
        m_saveData.SetUseCloudData(useCloudData);
        if (useCloudData)
        {
            OnLoadSuccess();

            if (FrontEnd.GetInstance() != null)
            {
                PTUIScreenManager.ActivateScreen("Home");
                WargearManagers.Get(KnightInstance.Player).RefreshKnight();
            }

            if (BackEnd.GetInstance() != null)
            {
                BackEnd.GetInstance().UpdateBackEndSupported(false);
            }
        }
        SaveGameNow();
    }

    //--------------------------------------------------
    //--------------------------------------------------
    void OnLoadSuccess()
    {
        // Compares versions in blocks of 1000. A saved FeaturesVersion of 12345 against a running
        // 13001 gives 12 < 13 and turns on the new-features display, while 13000 against 13999
        // gives 13 = 13 and does not. A value of 0 means no earlier save and is excluded.
        int currentNumericVersion = PTVersionNumber.GetCurrentVersionNumber().ToInt();
        int loadedNumericVersion = m_saveData.GetInt("FeaturesVersion", 0);
        if ((loadedNumericVersion / 1000) < (currentNumericVersion / 1000) && loadedNumericVersion != 0)
        {
            m_displayNewFeatures = true;
        }

        // A missing SaveVersion reads as -1, which never equals SAVEDATA_VERSION, so a store
        // without that key is cleared as well.
        int loadedSaveVersion = m_saveData.GetInt("SaveVersion", -1);
        if (loadedSaveVersion != SAVEDATA_VERSION)
        {
            // this is an old save - ignore it
            m_saveData.ClearAll();
        }

        // The reset clear comes after the version check and before the handlers run, so every
        // handler and level loads from an empty store.
        if (m_resetGameData)
        {
            m_saveData.ClearAll();

            // Hack, forces progression survey
            m_questSystem.ResetToInitialState();
        }

        // Handlers run before the levels load, in registration order.
        foreach (var loadHandler in m_loadHandlers)
        {
            loadHandler(m_saveData);
        }

        // Load basic variables
        m_initialPatrolSetupCount = m_saveData.GetInt("Patrol.InitialPatrolSetupCount");

        // Load the levels
        foreach (var level in GetLevels())
        {
            // Each level restores its own progress from the shared store.
            level.Load(m_saveData);
        }

        m_haveBeenInFrontEnd = m_saveData.GetBool("HaveBeenInFrontEnd");

        // Saved debug values are read here, and most are then overwritten with false just below.
        // MeleeDebugTextEnabled and PatrolUnitDespawnAssertEnabled keep their saved values.
        AutoLoadoutEnabled = m_saveData.GetBool("Debug.AutoLoadoutEnabled");
        WargearCheatButtonsEnabled = m_saveData.GetBool("Debug.WargearCheatButtonsEnabled");
        InterventionsDisabled = m_saveData.GetBool("Debug.InterventionsDisabled");
        FakeMissionsEnabled = m_saveData.GetBool("Debug.FakeMissionsEnabled");
        MeleeDebugTextEnabled = m_saveData.GetBool("Debug.MeleeDebugTextEnabled");
        PatrolUnitDespawnAssertEnabled = m_saveData.GetBool("Debug.PatrolUnitDespawnAssertEnabled");
        ShowGameplaySafezone = m_saveData.GetBool("Debug.ShowGameplaySafezone");
        ShowMPDevMenu = m_saveData.GetBool("Debug.ShowMPDevMenu");

        BackEndDebug.ShowBackEndDebug = m_saveData.GetBool("Debug.ShowBackEndDebug");

        // Debug options are always off in this build
        AutoLoadoutEnabled = false;
        WargearCheatButtonsEnabled = false;
        InterventionsDisabled = false;
        FakeMissionsEnabled = false;
        BackEndDebug.ShowBackEndDebug = false;
        ShowGameplaySafezone = false;
        ShowMPDevMenu = false;

        // Chapter 0 is unlocked on every load, so it is reachable even after a version mismatch or
        // a reset has cleared the store.
        GameDataUnlocking.UnlockChapter(0);

        // force update of the (newly unlocked) currently selected pipelines
        GetInstance().GetCraftingData().UnlockCurrentlySelectedPipeline();

        // Force update of item tier unlocking
        WargearDatabase.GetInstance().UpdateItemSubTypeUnlocking();

        // If anything above throws, this line is not reached and SaveGameNow stays disabled.
        m_hasCompletedLoading = true;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public void RequestSaveGame()
    {
        // Defers the write; the flag is acted on when something calls SaveGameIfRequired.
        m_bNeedsToSave = true;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public bool SaveGameIfRequired()
    {
        // Returns true whenever a save was pending and SaveGameNow was called, even if SaveGameNow
        // returned early because loading had not completed; in that case the flag stays set.
        if (m_bNeedsToSave)
        {
            SaveGameNow();
            return true;
        }
        return false;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public void SaveGameNow()
    {
        // Don't save if loading hasn't been completed, this could override the GUID
        if (!m_hasCompletedLoading)
        {
            return;
        }

        float tStart = Time.realtimeSinceStartup;
        float tCur = 0.0f;

        MonoBehaviour.print("Saving game...");

        // A GUID is assigned only if the store has none. Blocking saves before the first load
        // completes keeps an empty store from getting a new GUID here.
        m_saveData.SetGUIDIfUnset();

        // Records the local time and the device model with the save.
        m_saveData.SetSaveInfo(System.DateTime.Now, SystemInfo.deviceModel);

        // The version keys are written before the handlers run, so the next OnLoadSuccess can
        // judge compatibility and new features.
        m_saveData.SetInt("SaveVersion", GameData.SAVEDATA_VERSION);
        m_saveData.SetInt("FeaturesVersion", PTVersionNumber.GetCurrentVersionNumber().ToInt());

        // Handlers write before the levels and the fixed keys, in registration order.
        foreach (var saveHandler in m_saveHandlers)
        {
            saveHandler(m_saveData);
        }

		tCur = Time.realtimeSinceStartup - tStart;

        foreach (var level in GetLevels())
        {
            level.Save(m_saveData);
        }

		tCur = Time.realtimeSinceStartup - tStart;

        m_saveData.SetInt("Patrol.InitialPatrolSetupCount", m_initialPatrolSetupCount);

        m_saveData.SetBool("HaveBeenInFrontEnd", m_haveBeenInFrontEnd);
        m_saveData.SetBool("Debug.AutoLoadoutEnabled", AutoLoadoutEnabled);
        m_saveData.SetBool("Debug.WargearCheatButtonsEnabled", WargearCheatButtonsEnabled);
        m_saveData.SetBool("Debug.InterventionsDisabled", InterventionsDisabled);
        m_saveData.SetBool("Debug.FakeMissionsEnabled", FakeMissionsEnabled);
        m_saveData.SetBool("Debug.ShowBackEndDebug", BackEndDebug.ShowBackEndDebug);
        m_saveData.SetBool("Debug.MeleeDebugTextEnabled", MeleeDebugTextEnabled);
        m_saveData.SetBool("Debug.PatrolUnitDespawnAssertEnabled", PatrolUnitDespawnAssertEnabled);
        m_saveData.SetBool("Debug.ShowGameplaySafezone", ShowGameplaySafezone);
        m_saveData.SetBool("Debug.ShowMPDevMenu", ShowMPDevMenu);

		tCur = Time.realtimeSinceStartup - tStart;

        bool isPlayerTutorialComplete = IsPrologueDone();
        // The result of IsPrologueDone, which is whether chapter 1 is unlocked, is passed to the
        // store's Save.
        m_saveData.Save(isPlayerTutorialComplete);

		tCur = Time.realtimeSinceStartup - tStart;

        // Cleared only after the store's Save returns, so an exception in any handler or in Save
        // leaves the save pending.
        m_bNeedsToSave = false;
    }

    public int GetSaveVersion()
    {
        return SAVEDATA_VERSION;
    }

    /// <summary>
    /// Duplicates are found by delegate equality, so registering the same instance method twice
    /// adds it once. Load and save handlers are checked separately, so either one may be null.
    /// </summary>
    public void RegisterSaveGameHandlers(Action<RenleRen> loadHandler, Action<RenleRen> saveHandler)
    {
        if (loadHandler != null && !m_loadHandlers.Contains(loadHandler))
        {
            m_loadHandlers.Add(loadHandler);
        }

        if (saveHandler != null && !m_saveHandlers.Contains(saveHandler))
        {
            m_saveHandlers.Add(saveHandler);
        }
    }

    //--------------------------------------------------
    //--------------------------------------------------
    void LoadXml()
    {
        // Uses the locally cached server copy of GameData when one exists, otherwise the built-in
        // resource. With no GameData root, nothing is added and every list stays empty.
        XmlDocument doc = ServerFileLocalCacheManager.GetXMLDocumentFromLocalCacheIfExistsOrResourceIfNot("GameData");
        XmlNode root = doc.SelectSingleNode("GameData");
        if (root == null)
        {
            return;
        }

        // Load Chapters
        XmlNodeList xmlNodeListChapters = root.SelectNodes("Chapter");
        // Non-patrol chapters keep their XML order, which becomes their m_chapters index: 0 is the
        // prologue and 1 is ENEMY_WITHIN.
        foreach (XmlNode chapterNode in xmlNodeListChapters)
        {
            GameDataChapter chapter = new GameDataChapter(chapterNode as XmlElement);
            if (chapter.IsPatrolChapter())
            {
                m_patrolChapter = chapter;
            }
            else
            {
                m_chapters.Add(chapter);
            }
        }

        // Load Levels
        XmlNodeList xmlNodeListLevels = root.SelectNodes("Level");
        foreach (XmlNode levelNode in xmlNodeListLevels)
        {
            m_levels.Add(new GameDataLevel(levelNode as XmlElement));
        }

        // Load Unlocks
        XmlNodeList xmlNodeListUnlocks = root.SelectNodes("Access");
        // Levels are parsed before this loop, so UnlockAt IDs can be turned into level indices
        // here. A Feature attribute takes precedence over an ItemSubType attribute on the same
        // entry, and an entry without UnlockAt leaves its slot at 0. Enum.Parse throws on a name
        // the enum does not define.
        foreach (XmlNode unlockNode in xmlNodeListUnlocks)
        {
            var featureAttr = unlockNode.Attributes["Feature"];
            var itemSubTypeAttr = unlockNode.Attributes["ItemSubType"];

            if (featureAttr != null)
            {
                FeatureAccess feature = (FeatureAccess)Enum.Parse(typeof(FeatureAccess), featureAttr.Value);

                var attr = unlockNode.Attributes["UnlockAt"];
                if (attr != null)
                {
                    m_featureUnlocksAt[(int)feature] = GetLevelIndexByID(attr.Value);
                }
            }
            else if (itemSubTypeAttr != null)
            {
                ItemSubType itemSubType = (ItemSubType)Enum.Parse(typeof(ItemSubType), itemSubTypeAttr.Value);

                var attr = unlockNode.Attributes["UnlockAt"];
                if (attr != null)
                {
                    m_itemSubTypeUnlocksAt[(int)itemSubType] = GetLevelIndexByID(attr.Value);
                }
            }
        }

        // Load loading tips
        XmlNodeList xmlNodeListTips = root.SelectNodes("LoadingTip");
        foreach (XmlNode tipNode in xmlNodeListTips)
        {
            // StringID and UnlockAt are read without a null check, so every LoadingTip needs both.
            // SubTip counts only when it is exactly "1", and a missing ForceTouchTip or PencilTip
            // attribute gives a null sub-tip.
            var stringIDAttr = tipNode.Attributes["StringID"];
            var unlockAtAttr = tipNode.Attributes["UnlockAt"];
            var subTip = tipNode.Attributes["SubTip"];
            var touchSubTipAttr = tipNode.Attributes["ForceTouchTip"];
            var pencilSubTipAttr = tipNode.Attributes["PencilTip"];
            bool isSubTip = (subTip != null && subTip.Value.Equals("1"));
            string pencilSubTip = pencilSubTipAttr != null ? pencilSubTipAttr.Value : null;
            string touchSubTip = touchSubTipAttr != null ? touchSubTipAttr.Value : null;

            GameDataLoadingTip tip = new GameDataLoadingTip(stringIDAttr.Value, unlockAtAttr.Value, isSubTip);
            tip.SetSubTip(GameDataLoadingTip.SubTipEnum.ForceTouch, touchSubTip);
            tip.SetSubTip(GameDataLoadingTip.SubTipEnum.Pencil, pencilSubTip);
            m_loadingTips.Add(tip);
        }

        // Load multiplayer tips
        XmlNodeList xmlNodeListMPTips = root.SelectNodes("MultiplayerTip");
        foreach (XmlNode tipNode in xmlNodeListMPTips)
        {
            var stringIDAttr = tipNode.Attributes["StringID"];

            // Every multiplayer tip is tied to RS01 and marked as not being a sub-tip.
            GameDataLoadingTip tip = new GameDataLoadingTip(stringIDAttr.Value, "RS01", false);
            tip.TryUnlock(); // Force completion so doesn't get reset to incomplete state
            m_multiplayerTips.Add(tip);
        }

        XmlNodeList xmlNodeListPatrolEnvironments = root.SelectNodes("PatrolEnvironment");
        // Environment indices follow XML order starting at 0; GetPatrolEnvironment and the other
        // environment lookups use these indices.
        int i = 0;
        foreach (XmlNode envNode in xmlNodeListPatrolEnvironments)
        {
            GameDataPatrolEnvironment env = new GameDataPatrolEnvironment(envNode as XmlElement, i++);
            m_patrolEnvironments.Add(env);
        }
    }

    //--------------------------------------------------
    //--------------------------------------------------
    void SetUpChapters()
    {
        // Runs after LoadXml so each chapter's level IDs can be matched. The patrol chapter is
        // handled separately because it is not in m_chapters.
        for (int i = 0; i < m_chapters.Count; i++)
        {
            SetUpChapterLevels(m_chapters[i]);
        }
        SetUpChapterLevels(m_patrolChapter);
    }

    //--------------------------------------------------
    // Use the level ids to work out the level indices:
    //--------------------------------------------------
    void SetUpChapterLevels(GameDataChapter chapter)
    {  
        // An ID that matches no level stores -1, which GetLevel later rejects with an assert and a
        // null result.
        for (int i = 0; i < chapter.GetNumLevels(); i++)
        {
            string id = chapter.GetLevelID(i);
            int index = GetLevelIndexByID(id);
            chapter.SetLevelIndex(i, index);
        }
    }
  
    //--------------------------------------------------
    //--------------------------------------------------
    public void SetSelectedLevel(GameDataLevel level)
    {
        m_selectedLevel = level;
    }
    //--------------------------------------------------
    //--------------------------------------------------
    public bool SetSelectedLevelByID(string strID)
    {
        // Linear search by ID. With no match, the previous selection is kept and false is
        // returned.
        for (int i = 0; i < m_levels.Count; i++)
        {
            if (m_levels[i].GetID() == strID)
            {
                SetSelectedLevel(m_levels[i]);
                return true;
            }
        }
        return false;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public void BeginPrologue()
    {
        // Does nothing if the prologue is already running. Otherwise it enters the swap state with
        // a new knight state at level 40 in place of the main one, selects the Story challenge of
        // FD01, and pauses the quest system until EndLoadoutSwapState.
        if (!m_prologueActive)
        {
            m_prologueActive = true;
            m_loadoutSwapStateActive = true;
            m_selectedLevel = m_levels[GetLevelIndexByID("FD01")];
            m_selectedChallenge = m_selectedLevel.GetChallenge("Story");
            GetInstance().GetQuestSystem().SetActive(false);
            m_activeKnightState = new KnightState();
            m_activeKnightState.Level = 40;
            // The manager gets the new state before the prologue inventory is loaded into it, and
            // gets it again after the livery is applied, so it holds the finished state when
            // RefreshKnight runs.
            WargearManagers.Get(KnightInstance.Player).SetKnightState(m_activeKnightState);
            m_inventory.LoadDefaultInventory("prologue", m_activeKnightState);
            m_activeKnightState.ApplySpecialLivery("LP7");
            WargearManagers.Get(KnightInstance.Player).SetKnightState(m_activeKnightState);
            WargearManagers.Get(KnightInstance.Player).RefreshKnight();
        }
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public void BeginPeriodicChallenge(GameDataPeriodicChallengeBase selectedPeriodicChallenge, string forcedChallengeName = "", int dev_forcedChallengeIndex = -1)
    {
        // The active challenge is set and the entry stats are counted on every call, before the
        // guard below. A daily entry counts only when its replay cost is 0 and its ID is
        // DailyChallenge.
        SetActivePeriodicChallenge(selectedPeriodicChallenge);
        if (selectedPeriodicChallenge.GetReplayCost() == 0 && selectedPeriodicChallenge.GetChallengeID() == "DailyChallenge")
        {
            GetInstance().GetStatTracker().Increment("DailyChallengesEntered", 1);
        }
        if (selectedPeriodicChallenge.GetSpecialType() == PeriodicChallengeSpecialType.Multiplayer)
        {
            GetInstance().GetStatTracker().Increment("MultiplayerBattlesEntered", 1);
            GetInstance().GetPlayerData().LastTimeStartedMultiplayerMatch = DateTime.UtcNow;
        }

        // The knight swap and level selection happen once per run. A second call while a run is
        // active only updates the active challenge and the counters.
        if (!m_periodicChallengeActive)
        {
            m_loadoutSwapStateActive = true;
            m_periodicChallengeActive = true;
            m_activeKnightState = selectedPeriodicChallenge.GetKnightState();
            WargearManagers.Get(KnightInstance.Player).SetKnightState(m_activeKnightState);
            WargearManagers.Get(KnightInstance.Player).RefreshKnight();

            string selectedSceneID = GetSceneIDForPeriodicChallengeType(selectedPeriodicChallenge);

            GameDataLevel selectedPCLevel = GetLevelByID(selectedSceneID);

            // Only ordinary challenges take their environment from the challenge itself: the
            // shared level's environment, loading image, description and post-FX are overridden,
            // and the next scene is set. Multiplayer and Demon keep the scene chosen by
            // GetSceneIDForPeriodicChallengeType.
            if (selectedPeriodicChallenge.GetSpecialType() != PeriodicChallengeSpecialType.Multiplayer && 
                selectedPeriodicChallenge.GetSpecialType() != PeriodicChallengeSpecialType.Demon)
            {
                string envScene = selectedPeriodicChallenge.GetEnvironment();

                // Special for Demon and MP which take loading icon from chosen MP map.
                selectedPCLevel.OverrideEnvironment(
                    envScene, 
                    GetLoadingImgNameForPatrolEnv(envScene), 
                    selectedPeriodicChallenge.GetFormattedEventDescription(), 
                    GetPostFXIDForPatrolEnv(envScene)
                    );

                Global.SetNextScene(envScene);
            }

            if (selectedPCLevel != null)
            {
                SetSelectedLevel(selectedPCLevel);
                GameDataChallenge selectedPCChallenge;

                // If we specify an index go for that instead.
                if (dev_forcedChallengeIndex != -1)
                {
                    selectedPCChallenge = selectedPCLevel.GetChallenges()[dev_forcedChallengeIndex];
                }
                // else specify specific challenge
                else if(forcedChallengeName != string.Empty)
                {
                    selectedPCChallenge = selectedPCLevel.GetChallenges().Find(chal => { return chal.GetID() == forcedChallengeName; });
                    // An unmatched forced name returns here with the swap state already entered
                    // and the level selected, but with no enemy level or challenge set.
                    if (selectedPCChallenge == null)
                    {
                        return;
                    }
                }
                else 
                {
                    selectedPCChallenge = selectedPeriodicChallenge.GetRandomPeriodicChallenge_Challenge(selectedPCLevel);
                }

                // The enemy level is never below 1. Multiplayer uses the player's level plus the
                // multiplayer offset, a challenge that uses the player knight takes its own Level,
                // and all others add EnemyLevelOffset. Level 10 with an offset of -2 gives 8;
                // Level 1 with an offset of -3 gives -2, which is raised to 1.
                int level = 1;
                if (selectedPeriodicChallenge.GetSpecialType() == PeriodicChallengeSpecialType.Multiplayer)
                {
                    level = Mathf.Max(1, m_playerData.GetCurrentLevel() + CoreValues.Get().MultiplayerValues.MultiplayerValuesEnemyLevelOffset);
                }
                else if (selectedPeriodicChallenge.GetChallengeData().m_ChallengeKnight.UsePlayerKnight)
                {
                    level = Mathf.Max(1, selectedPeriodicChallenge.Level);
                }
                else
                {
                    level = Mathf.Max(1, selectedPeriodicChallenge.Level + CoreValues.Get().EnemyLevelOffset);
                }
                // The level is temporary; EndLoadoutSwapState calls RestoreEnemyLevel on the
                // selected challenge when the run ends.
                selectedPCChallenge.SetTemporaryEnemyLevel(level);

                SetSelectedChallenge(selectedPCChallenge);
                selectedPCChallenge.ClearNewlyUnlocked();
            }
            else
            {
                PTUtil.MyAssert(false, "selectedPCLevel == null");
            }
        }
    }

    /// <summary>
    /// Chooses the scene for a periodic challenge: DC01 for ordinary and CustomPlayerPatrol
    /// challenges, a random environment for multiplayer, and DC01 with an assert for any other
    /// type, Demon included.
    /// </summary>
    public string GetSceneIDForPeriodicChallengeType(GameDataPeriodicChallengeBase periodicChallenge)
    {
        PeriodicChallengeSpecialType pcsType = periodicChallenge.GetSpecialType();
        string sceneID = string.Empty;
		
        switch (pcsType)
        {
            case PeriodicChallengeSpecialType.None:
                sceneID = "DC01";
                break;
            case PeriodicChallengeSpecialType.Multiplayer:
                // Assert? Should be overridden in Front End MP UI if any option but random is set. 
                // In this case, override here.
                sceneID = periodicChallenge.GetRandomEnvironment();
                break;
            case PeriodicChallengeSpecialType.CustomPlayerPatrol:
                sceneID = "DC01";
                break;
            default:
                PTUtil.MyAssert(false, "GetSceneIDForPeriodicChallengeType() : PeriodicChallengeSpecialType missing case!");
                sceneID = "DC01";
                break;
        }

        return sceneID;
    }

    /// <summary>
    /// Linear search of the patrol environments by scene name. With no match it asserts and falls
    /// back to relicspur_loading.
    /// </summary>
    string GetLoadingImgNameForPatrolEnv(string patrolEnvironment)
    {
        foreach (GameDataPatrolEnvironment env in m_patrolEnvironments)
        {
            if (env.GetEnvScene().Equals(patrolEnvironment))
            {
                return env.GetLoadingImage();
            }
        }

        PTUtil.MyAssert(false, "GetLoadingImgNameForPatrolEnv could not find img for env: " + patrolEnvironment);
        return "relicspur_loading";
    }

    /// <summary>
    /// Same search as GetLoadingImgNameForPatrolEnv; with no match it asserts and falls back to
    /// RS_Patrol.
    /// </summary>
    public string GetPostFXIDForPatrolEnv(string patrolEnvironment)
    {
        foreach (GameDataPatrolEnvironment env in m_patrolEnvironments)
        {
            if (env.GetEnvScene().Equals(patrolEnvironment))
            {
                return env.GetPostFXConfigID();
            }
        }

        PTUtil.MyAssert(false, "GetPostFXIDForPatrolEnv could not find fxconfig id for env: " + patrolEnvironment);
        return "RS_Patrol";
    }

    /// <summary>
    /// The seed stays in effect until EndLoadoutSwapState ends a periodic challenge.
    /// </summary>
    public void SetPeriodicChallengeTestSeed(int debugSeed)
    {
        m_periodicChallengeTestSeed = debugSeed;
    }

    public int GetPeriodicChallengeTestSeed()
    {
        return m_periodicChallengeTestSeed;
    }

    /// <summary>
    /// Undoes BeginPrologue or BeginPeriodicChallenge. Quests resume and the main knight state is
    /// restored; after a periodic challenge, the selected challenge's enemy level and the test seed
    /// are restored too. With no swap active it does nothing.
    /// </summary>
    public void EndLoadoutSwapState(bool success)
    {
        if (m_loadoutSwapStateActive)
        {
            GetQuestSystem().SetActive(true);
            m_activeKnightState = m_mainKnightState;
            // Only SetKnightState is called here, not RefreshKnight.
            WargearManagers.Get(KnightInstance.Player).SetKnightState(m_activeKnightState);

            if (m_prologueActive == true)
            {
                m_prologueActive = false;
            }
            else if (m_periodicChallengeActive == true)
            {
                GetSelectedChallenge().RestoreEnemyLevel();
                m_periodicChallengeTestSeed = NO_PC_TEST_SEED;
                m_periodicChallengeActive = false;
            }

            m_loadoutSwapStateActive = false;
        }
    }

    public bool IsLoadoutSwapActive()
    {
        return m_loadoutSwapStateActive;
    }

    public bool IsPeriodicChallengeActive()
    {
        return m_periodicChallengeActive;
    }

    /// <summary>
    /// True only while a periodic challenge is active and it is the multiplayer type.
    /// </summary>
    public bool IsMultiplayerActive()
    {
        var isActive = false;
        if (IsPeriodicChallengeActive())
        {
            isActive = GetActivePeriodicChallenge().GetSpecialType() == PeriodicChallengeSpecialType.Multiplayer;
        }
        return isActive;
    }

    public bool IsPrologueActive()
    {
        return m_prologueActive;
    }

    // Use this for anything that *must* done once after the player completes this mission, even if they restart the game.
    public bool IsPrologueDone()
    {
        // Judged by chapter 1 being unlocked. This is kept in the unlocking data rather than in
        // m_prologueActive, so it survives a restart; the just-unlocked output is discarded.
        bool justUnlocked = false;
        bool wasPrologueDone = GameDataUnlocking.GetChapterUnlocked(1, ref justUnlocked);
        return wasPrologueDone;
    }

    public bool HaveBeenInFrontEnd()
    {
        return m_haveBeenInFrontEnd;
    }

    public void SetBeenInFrontEnd()
    {
        m_haveBeenInFrontEnd = true;
    }

    public void IncreaseAmountOfInitialPatrolsSetup()
    {
        m_initialPatrolSetupCount++;
    }

    public int GetAmountOfInitialPatrolsSetup()
    {
        return m_initialPatrolSetupCount;
    }

    /// <summary>
    /// Returns true the first time a key is seen and records it under OneTimeToolTip. followed by
    /// the key, then returns false unless the store is cleared. The record is written by a deferred
    /// save, so it is only persisted at the next SaveGameIfRequired.
    /// </summary>
    public bool ShouldShowOneTimeToolTip(string key)
    {
        if (m_saveData == null)
        {
            PTUtil.MyAssert(false, "GameData.ShouldShowOneTimeToolTip() : Could not find save data");
            return false;
        }

        string saveDataKey = "OneTimeToolTip." + key;
        bool result = m_saveData.GetBool(saveDataKey);
        if (result == false)
        {
            m_saveData.SetBool(saveDataKey, true);
            RequestSaveGame();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Builds a loadout for the selected challenge. The player is set to the challenge's enemy
    /// level, and every ItemSlot value from 1 to Weapon_Melee inclusive gets a newly generated
    /// Superior item of that level.
    /// </summary>
    public void ForceEquipRecommendedItemsForCurrentChallenge(bool refreshPlayer = false)
    {
        // enemy level
        GameDataLevelEntryConditions entryConditions = m_selectedChallenge.GetEntryConditions();
        int level = m_selectedChallenge.GetEnemyLevel();
        GetInstance().GetPlayerData().SetCurrentLevel(level);	// player is the same level as enemy

        // equip battle disk
        for (int i = 1; i <= ((int)ItemSlot.Weapon_Melee); i++)
        {
            ItemSlot slot = (ItemSlot)i;

            int itemLevel = level;
            ItemQuality quality = ItemQuality.Superior;
            ItemSubType subType = ItemSubType.None;
            // Weapon slots start from a default subtype that the challenge's entry conditions may
            // replace; all other slots use ItemSubType.None.
            if (slot == ItemSlot.Weapon_Gun)
            {
                subType = ItemSubType.Stubber;
                subType = entryConditions.GetSubTypeForAutoLoadout(slot, subType);
            }
            else if (slot == ItemSlot.Weapon_Cannon)
            {
                subType = ItemSubType.BattleCannon;
                subType = entryConditions.GetSubTypeForAutoLoadout(slot, subType);
            }
            else if (slot == ItemSlot.Weapon_Carapace)
            {
                subType = ItemSubType.MissileLauncher;
                subType = entryConditions.GetSubTypeForAutoLoadout(slot, subType);
            }
            else if (slot == ItemSlot.Weapon_Melee)
            {
                subType = ItemSubType.Chainsword;
                subType = entryConditions.GetSubTypeForAutoLoadout(slot, subType);
            }
            
            InventoryItem item = m_itemGenerator.GenerateItem(slot, quality, itemLevel, subType);
            // If no item could be generated, the slot keeps what it had.
            if (item != null)
            {
                GetInstance().GetInventory().ReplaceItem(slot, item);
            }

            // Missions in the ENEMY_WITHIN chapter are played without a carapace weapon, so the
            // one just equipped is removed again.
            if (slot == ItemSlot.Weapon_Carapace)
            {
                GameDataLevel selectedLevel = GetSelectedLevel();
                if (m_chapters[(int)eChapterType.ENEMY_WITHIN].ContainsLevel(selectedLevel.GetID()))
                {
                    GetInstance().GetInventory().UnEquipItem(slot);
                }
            }
        }

        // Customisation and stats are recomputed only after every slot has changed.
        m_wargearData.ReapplyCurrentCustomisation();
        GetInstance().GetPlayerData().RecalcStats();
    }

    /// <summary>
    /// Pays for the item by gear score times the ScrapH or ScrapS rate, depending on whether the
    /// item produced hard currency. The amount is truncated toward zero and is at least 1: a gear
    /// score of 250 at a rate of 0.5 pays 125, while a gear score of 1 at 0.5 gives 0, raised to 1.
    /// The item is removed, and its currency type is returned through currencyType.
    /// </summary>
    public int ScrapItemForCurrency(InventoryItem item, ref ECurrencyType currencyType)
    {
        int amount = 0;

        float gearScore = item.CalcGearScore();
        if (item.GeneratedHardCurrency())
        {
            currencyType = ECurrencyType.Hard;
            amount = (int)(gearScore * CoreValues.Get().ScrapH);
        }
        else
        {
            currencyType = ECurrencyType.Soft;
            amount = (int)(gearScore * CoreValues.Get().ScrapS);
        }

        amount = Math.Max(1, amount);

        GetPlayerData().AddCurrency(amount, currencyType);
        GetInventory().RemoveItem(item);

        return amount;
    }

    /// <summary>
    /// Rebuilds the game as new. Subsystems and XML tables are recreated in the constructor's
    /// order, achievements and interventions are reset, and LoadGame(true) clears the store before
    /// the handlers load from it.
    /// </summary>
    public void ResetToDefaults()
    {
        CreateDefault();
        LoadXml();
        SetUpChapters();

        AchievementManager.GetInstance().ResetAchievements();
        PTInterventionSystem.ResetToInitialState();
        m_sCollectionsData.Init();

        LoadGame(true);

        // CreateDefault made a new collection, which is subscribed as the constructor subscribes the first.
        GetPeriodicChallengeCollection().SubscribeToPCRefreshed(OnPeriodicChallengesRefreshed);
    }

    /// <summary>
    /// Never allowed during a periodic challenge; otherwise allowed only when the score data holds
    /// a valid checkpoint.
    /// </summary>
    public bool IsReviveAllowed()
    {
        // Should you be allowed to revive?
        if (GetInstance().IsPeriodicChallengeActive())
        {
            return false;
        }

        // Need to have checkpoint progress to revive
        return ScoreData.GetInstance().HasValidCheckpoint();
    }

    public bool AreLootDropsAllowed()
    {
        // We still have a per-deploy cap (see OnLootDrop()), but won't generate cards if
        // inv. limit status is full.
        if (!GetInstance().IsFeatureUnlocked(FeatureAccess.LootDrops))
        {
            return false;
        }

        if (GetInstance().IsPeriodicChallengeActive())
        {
            return false;
        }

        if (m_inventory.GetLimitStatus() >= Inventory.LimitStatus.Full)
        {
            return false;
        }

        // The checks run in order: the feature must be unlocked, no periodic challenge may be
        // active, and the inventory must be below Full. Last, the challenge must allow drops
        // before the first checkpoint, or a valid checkpoint must exist through IsReviveAllowed.
        return m_selectedChallenge.CanDropLootBeforeFirstCheckpoint() || IsReviveAllowed();
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public GameDataPlayer GetPlayerData()
    {
        return m_playerData;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public GameDataWargear GetWargearData()
    {
        return m_wargearData;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public GameDataMultiplayer GetMultiplayerData()
    {
        return m_multiplayerData;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public GameDataSimpleCollectionsManager GetSimpleCollectionsData()
    {
        return m_sCollectionsData;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public GameDataLevelling GetLevellingData()
    {
        return m_levellingData;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public ItemGenerator GetItemGenerator()
    {
        return m_itemGenerator;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public ScoreDefs GetScoreDefs()
    {
        return m_scoreDefs;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public UnlockDefs GetUnlockDefs()
    {
        return m_unlockDefs;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public GameDataStatTracker GetStatTracker()
    {
        return m_statTracker;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public GameDataSettings GetSettings()
    {
        return m_settings;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public GameDataCrafting GetCraftingData()
    {
        return m_craftingData;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public RewardSystem GetRewardSystem()
    {
        return m_rewardSystem;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public QuestSystem GetQuestSystem()
    {
        return m_questSystem;
    }
    
    //--------------------------------------------------
    //--------------------------------------------------
    public GameDataConsumables GetConsumables()
    {
        return m_consumablesData;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public GameDataTutorials GetTutorials()
    {
        return m_tutorialsData;
    }    
    //--------------------------------------------------
    //--------------------------------------------------
    public GameDataFailureTips GetFailureTips()
    {
        return m_failureTips;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public GameDataNotifications GetNotifications()
    {
        return m_notifications;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public GameDataAdvertising GetAdvertisingData()
    {
        return m_advertisingData;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public bool GetDisplayNewFeatures()
    {
        return m_displayNewFeatures;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public void ClearDisplayNewFeatures()
    {
        m_displayNewFeatures = false;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public PTCloudSaveKeyValueStore GetSaveData()
    {
        return m_saveData;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public KnightState GetMainKnightState()
    {
        return m_mainKnightState;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public KnightState GetActiveKnightState()
    {
        return m_activeKnightState;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public void SetActiveKnightState(KnightState ks, bool refreshFEKnight = false)
    {
        // Null means the main knight state. The wargear manager is updated only when
        // refreshFEKnight is true. m_loadoutSwapStateActive is not touched, so EndLoadoutSwapState
        // will not undo this change.
        if (ks == null)
        {
            m_activeKnightState = m_mainKnightState;
        }
        else
        {
            m_activeKnightState = ks;
        }

        if (refreshFEKnight)
        {
            WargearManagers.Get(KnightInstance.Player).SetKnightState(m_activeKnightState);
            WargearManagers.Get(KnightInstance.Player).RefreshKnight();
        }
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public GameDataPeriodicChallengeBase GetActivePeriodicChallenge()
    {
        return m_activePeriodicChallenge;
    }

    public void SetActivePeriodicChallenge(GameDataPeriodicChallengeBase pc)
    {
        m_activePeriodicChallenge = pc;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public PeriodicChallengeCollection GetPeriodicChallengeCollection()
    {
        return m_periodicChallengeCollection;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public int GetNumChapters()
    {
        return m_chapters.Count;
    }
    //--------------------------------------------------
    //--------------------------------------------------
    public GameDataChapter GetChapter(int iIdx)
    {
        return m_chapters[iIdx];
    }
    //--------------------------------------------------
    //--------------------------------------------------
    public GameDataChapter GetPatrols()
    {
        return m_patrolChapter;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public int GetNumLevels()
    {
        return m_levels.Count;
    }
    //--------------------------------------------------
    //--------------------------------------------------
    public GameDataLevel GetLevel(int iIdx)
    {
        // Indices out of range, including the -1 from an unmatched ID, assert and return null
        // instead of throwing.
        if (iIdx < 0 || iIdx >= GetNumLevels())
        {
            PTUtil.MyAssert(false, "GameData.GetLevel() : INVALID Index?");
            return null;
        }
        return m_levels[iIdx];
    }
    //--------------------------------------------------
    //--------------------------------------------------
    public List<GameDataLevel> GetLevels()
    {
        return m_levels;
    }
    //--------------------------------------------------
    //--------------------------------------------------
    public GameDataLevel GetSelectedLevel()
    {
        return m_selectedLevel;
    }
    //--------------------------------------------------
    //--------------------------------------------------
    public GameDataChallenge GetSelectedChallenge()
    {
        return m_selectedChallenge;
    }
    //--------------------------------------------------
    //--------------------------------------------------
    public Inventory GetInventory()
    {
        return m_inventory;
    }
    //--------------------------------------------------
    //--------------------------------------------------
    public void SetSelectedChallenge(GameDataChallenge chal)
    {
        m_selectedChallenge = chal;
    }
    //--------------------------------------------------
    //--------------------------------------------------
    public int GetNumAvailableChapters()
    {
        int iRet = 0;
        // Counts story chapters only, prologue included; the patrol chapter is not in m_chapters.
        for (int i = 0; i < m_chapters.Count; i++)
        {
            if(m_chapters[i].IsAvailable())
            {
                iRet++;
            }
        }
        return iRet;
    }
    //--------------------------------------------------
    //--------------------------------------------------
    public int GetNumAvailablePatrols()
    {
        // Counts patrol levels whose first challenge is an unlocked, recharged patrol.
        int iRet = 0;

        GameDataChapter patrols = GetPatrols();
        int iMax = patrols.GetNumLevels();

        for (int i = 0; i < iMax; ++i)
        {
            GameDataLevel level = GetLevel(patrols.GetLevelIndex(i));
            GameDataPatrol patrol = level.GetChallenge(0) as GameDataPatrol;
            if (patrol != null && patrol.GetUnlocked() && patrol.HasRecharged())
            {
                iRet++;
            }
        }
        return iRet;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public int GetNumAvailableCampaignMapChapters()
    {
        int result = GetNumAvailableChapters() - 1; // -1 to take out prologue so far
        // Adds one map slot for the patrol chapter when it is available. With the prologue and two
        // other chapters available, plus patrols, the result is 3 - 1 + 1 = 3.
        if (m_patrolChapter.IsAvailable())
        {
            result++;
        }
        return result;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public int GetLevelIndexByID(string strID)
    {
        for (int i = 0; i < m_levels.Count; i++)
        {
            if (m_levels[i].GetID() == strID)
            {
                return i;
            }
        }
        return -1;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public int GetChapterIndexByID(string strID)
    {
        return m_chapters.FindIndex(x => { return x.GetID() == strID; });
    }

    /// <summary>
    /// Maps a level index to a campaign-map slot. A patrol level maps to the last slot, a level in
    /// m_chapters[i] for i of 1 or more maps to i - 1, and a prologue level or unknown index gives
    /// -1. With three map slots, a patrol level gives 2 and a level in m_chapters[2] gives 1.
    /// </summary>
    public int GetChapterFromLevel(int missionIndex)
    {
        if (m_patrolChapter.ContainsLevel(missionIndex))
        {
            return GetNumAvailableCampaignMapChapters() - 1;
        }

        for (int i = 1; i < m_chapters.Count; i++)
        {
            if (m_chapters[i].ContainsLevel(missionIndex))
            {
                return i - 1;
            }
        }

        return -1;
    }

    /// <summary>
    /// Unlike GetChapterFromLevel, returns the raw m_chapters index, prologue included, and does
    /// not consider patrols.
    /// </summary>
    public int GetChapterIndexFromLevel(int missionIndex)
    {
        for (int i = 0; i < m_chapters.Count; i++)
        {
            if (m_chapters[i].ContainsLevel(missionIndex))
            {
                return i;
            }
        }

        return -1;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public GameDataLevel GetLevelByID(string id)
    {
        // Returns null for an unknown ID without asserting, because the index is checked first.
        int index = GetLevelIndexByID(id);
        if(index >= 0)
        {
            return GetLevel(index);
        }
        return null;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public int GetFeatureUnlockAt(GameData.FeatureAccess feature)
    {
        // Returns the stored level index: 0 when no Access entry set it, or -1 when its UnlockAt
        // matched no level.
        return m_featureUnlocksAt[((int)feature)];
    }


    //--------------------------------------------------
    //--------------------------------------------------
    public bool IsFeatureUnlocked(GameData.FeatureAccess feature)
    {
        // A feature counts as unlocked exactly when its unlock level is unlocked.
        return IsAccessibleByLevel(m_featureUnlocksAt[((int)feature)]);
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public int GetItemSubTypeUnlocked(ItemSubType subType)
    {
        return m_itemSubTypeUnlocksAt[((int)subType)];
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public bool IsItemSubTypeUnlocked(ItemSubType subType)
    {
        return IsAccessibleByLevel(m_itemSubTypeUnlocksAt[((int)subType)]);
    }

    /// <summary>
    /// Power fists, lightning cannons and gravitons also need the player to have owned one before.
    /// Every other subtype goes straight to IsItemSubTypeUnlocked.
    /// </summary>
    public bool IsItemSubTypeUnlockedForCrafting(ItemSubType subType)
    {
        switch (subType)
        {
            case ItemSubType.PowerFist:
                if (!m_playerData.HasEverOwnedAPowerFist())
                {
                    return false;
                }
                break;
            case ItemSubType.LightningCannon:
                if (!m_playerData.HasEverOwnedALightningCannon())
                {
                    return false;
                }
                break;
              case ItemSubType.Graviton:
                if (!m_playerData.HasEverOwnedAGraviton())
                {
                    return false;
                }
                break;
        }

        return IsItemSubTypeUnlocked(subType);
    }

    //--------------------------------------------------
    //--------------------------------------------------
    bool IsAccessibleByLevel(int levelIndex)
    {
        // Negative indices are never unlocked; the just-unlocked output from GameDataUnlocking is
        // discarded.
        bool unlocked = false;

        if (levelIndex >= 0)
        {
            bool justUnlocked = false;
            unlocked = GameDataUnlocking.GetLevelUnlocked(levelIndex, ref justUnlocked);
        }

        return unlocked;
    }
    //--------------------------------------------------
    //--------------------------------------------------
    void UpdateLoadingTipUnlocks()
    {
        // Progress tips
        for (int i = 0; i < m_loadingTips.Count; i++)
        {
            // Refreshes tip unlocks from current progress; GetRandomLoadingTip calls this before
            // every pick.
            m_loadingTips[i].TryUnlock();
        }
    }

    //--------------------------------------------------
    //--------------------------------------------------
    public string GetRandomLoadingTip()
    {
        UpdateLoadingTipUnlocks();
        // Only unlocked tips that are not sub-tips are candidates. Random.Range with int bounds
        // excludes the upper bound, so each of the Count entries can be chosen with equal chance.
        List<GameDataLoadingTip> unlocked = m_loadingTips.FindAll(x => { return x.IsUnlocked() && !x.m_isSubTip; });
        int i = UnityEngine.Random.Range(0, unlocked.Count);
        return GameText.Get(unlocked[i].GetTipStringID());
    }
     //--------------------------------------------------
    //--------------------------------------------------
    public string GetRandomMultiplayerTipStrID()
    {
        // Uniform pick over all multiplayer tips, with no unlock check.
        return m_multiplayerTips[UnityEngine.Random.Range(0, m_multiplayerTips.Count)].GetTipStringID();
    }

    public string GetSubTipForOverride(GameDataLoadingTip.SubTipEnum subtip, string overrideTipID)
    {
        // Finds tips by string ID and returns the requested sub-tip of the first match, or null
        // when the ID is unknown.
        List<GameDataLoadingTip> tip = m_loadingTips.FindAll(x => { return x.GetTipStringID().Equals(overrideTipID); });
        if (tip.Count == 0)
        {
            return null;
        }
        else
        {
            return tip[0].GetSubTip(subtip);
        }
    }

    public GameDataPatrolEnvironment GetPatrolEnvironment(int environmentIndex)
    {
        // Indices out of range are clamped: with four environments, 7 becomes 3 and -1 becomes 0.
        environmentIndex = Mathf.Clamp(environmentIndex, 0, m_patrolEnvironments.Count - 1);
        return m_patrolEnvironments[environmentIndex];
    }

    /// <summary>
    /// On a first run (playerHasAlreadyPlayedEnv false), any environment not yet used qualifies.
    /// Later runs also need an objective cleared in that environment, checked through
    /// CompletedObjectiveInEnv. One qualifying environment is picked uniformly and its index is
    /// returned.
    /// </summary>
    public int GetRandomUnusedPatrolEnvironment(bool playerHasAlreadyPlayedEnv)
    {
        List<GameDataPatrolEnvironment> unused;
        unused = m_patrolEnvironments.FindAll(
                x => ((
                    // Initial run-through patrol... Return only environments that dont need to be completed.
                    ( playerHasAlreadyPlayedEnv == false && !x.GetUsed() )
                ) 
                    // subsequent runs - return only environments that need to unlocked.
                    || ((
                    playerHasAlreadyPlayedEnv == true
                    && CompletedObjectiveInEnv(x.GetEnvID())
                    && !x.GetUsed()
                    ))));

        // Random.Range(0, 0) returns 0, so picking before the empty check does not throw. With no
        // candidates, the method asserts and returns environment 0.
        int i = UnityEngine.Random.Range(0, unused.Count);
        if (unused.Count == 0)
        {
            PTUtil.MyAssert(false, "No Unused Env!");
            return 0;
        }

        return unused[Mathf.Clamp(i, 0, unused.Count - 1)].GetIndex();
    }

    /// <summary>
    /// Maps an environment ID to one level whose cleared challenges count as progress there; DM is
    /// judged by HH11. Any other ID gives false.
    /// </summary>
    private bool CompletedObjectiveInEnv(string envID)
    {
        bool result = false;
        switch(envID)
        {
            case "RS":
                result = GetLevelByID("RS01").IsAnyChallengeCleared();
                break;
            case "HB":
                result = GetLevelByID("HB01").IsAnyChallengeCleared();
                break;
            case "HH":
                result = GetLevelByID("HH01").IsAnyChallengeCleared();
                break;
            case "DM":
                result = GetLevelByID("HH11").IsAnyChallengeCleared();
                break;
            case "FD":
                result = GetLevelByID("FD02").IsAnyChallengeCleared();
                break;
            default:
                break;
        }

        return result;
    }

    /// <summary>
    /// Returns 0 for an unknown ID, which is the same as the first environment.
    /// </summary>
    public int GetPatrolEnvironmentFromEnvID(string envID)
    {
        foreach (GameDataPatrolEnvironment gdpe in m_patrolEnvironments)
        {
            if(gdpe.GetEnvID() == envID)
            {
                return gdpe.GetIndex();
            }                
        }
        return 0;
    }

    public void SetJustPlayedStory()
    {
        m_justPlayedStory = true;
    }

    public void SetJustPlayedPatrol()
    {
        m_justPlayedPatrol = true;
    }

    public void SetJustPlayedMultiplayer()
    {
        m_justPlayedMultiplayer = true;
    }

    /// <summary>
    /// Each Test method returns its flag and clears it, so only the first caller after a mission
    /// sees true.
    /// </summary>
    public bool TestJustPlayedStory()
    {
        if(m_justPlayedStory)
        {
            m_justPlayedStory = false;
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool TestJustPlayedPatrol()
    {
        if (m_justPlayedPatrol)
        {
            m_justPlayedPatrol = false;
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool TestJustPlayedMultiplayer()
    {
        if (m_justPlayedMultiplayer)
        {
            m_justPlayedMultiplayer = false;
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// TestJustPlayedPatrol is evaluated first and clears the flag even when patrols are still
    /// available. The patrol count is computed only when the flag was set.
    /// </summary>
    public void DoPatrolSoftNotificationIfNeeded()
    {
        if (TestJustPlayedPatrol() && GetNumAvailablePatrols() == 0)
        {
            // Soft notification
            GetNotifications().DoSoftNotificationRequest(GameDataNotifications.SoftNotificationMessage.Patrol, "PatrolMissionSlot");
        }
        else
        {
            return;
        }
    }

    public bool NewVersionNotificationRequired()
    {
        PTVersionNumber latestServerVersion = ServerSettingsInterface.GetInstance().GetVersionNumber("LatestVersion", new PTVersionNumber(0, 0, 0, 0, false));
        if (latestServerVersion > PTVersionNumber.GetCurrentVersionNumber() &&
            PTAntiCheatTime.GetDeviceDateTimeUTC() > m_lastNewVersionNotificationTime + new TimeSpan(4, 0, 0))
        {
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Starts the four-hour quiet period checked by NewVersionNotificationRequired.
    /// </summary>
    public void NewVersionNotificationDone()
    {
        m_lastNewVersionNotificationTime = PTAntiCheatTime.GetDeviceDateTimeUTC();
    }

    /// <summary>
    /// Challenge 0 of each level is skipped, so only the additional objectives count.
    /// </summary>
    public bool AnyObjectiveUnlocked()
    {
        for (int levelIndex = 0; levelIndex < m_levels.Count; levelIndex++)
        {
            int numChallenges = m_levels[levelIndex].GetChallenges().Count;
            for (int challengeIndex = 1; challengeIndex < numChallenges; challengeIndex++)
            {
                if (m_levels[levelIndex].GetChallenge(challengeIndex).GetUnlocked())
                {
                    return true;
                }
            }
        }

        return false;
    }

    //--------------------------------------------------
    // Find the mission with the least (nonzero) stars.
    // Used for recommending what mission to play.
    //--------------------------------------------------
    public int SuggestMission(bool includePatrols, bool includeChapters)
    {
        // Same search with no faction or feature filters.
        return SuggestMission(includePatrols, includeChapters, false, false, false, false);
    }

    //--------------------------------------------------
    // Find the mission with the least (nonzero) stars for the specified faction(s)/features.
    // Used for recommending what mission to play in various round.
    //--------------------------------------------------
    public int SuggestMission(bool includePatrols, bool includeChapters, bool includeOrks, bool includeChaos,
        bool includeVehicles = false, bool includeMeleeEnemies = false)
    {
        // When patrols are included they win outright: the first available patrol is returned
        // before any chapter is searched.
        int suggestedLevelIndex = -1;

        if (includePatrols)
        {
            suggestedLevelIndex = SuggestPatrolMission();
            if (suggestedLevelIndex != -1)
            {
                return suggestedLevelIndex;
            }
        }

        if (includeChapters)
        {
            // Among unlocked levels in available story chapters after the prologue that pass every
            // requested filter, keeps the one with the lowest GetCurrentStars. The strict
            // comparison makes the earliest level win ties. A filter flag set to true keeps only
            // matching levels; false leaves that trait unfiltered.
            int lowestStarsSoFar = int.MaxValue;
            // Skip prologue
            for (int chapterIndex = 1; chapterIndex < m_chapters.Count; chapterIndex++)
            {
                GameDataChapter chapter = m_chapters[chapterIndex];

                if (!chapter.IsAvailable())
                {
                    continue;
                }

                for (int chapterLevelIndex = 0; chapterLevelIndex < chapter.GetNumLevels(); chapterLevelIndex++)
                {
                    int levelIndex = chapter.GetLevelIndex(chapterLevelIndex);

                    GameDataLevel level = GetInstance().GetLevel(levelIndex);
                    if (level == null)
                        continue;

                    if (!level.GetUnlocked())
                    {
                        continue;
                    }

                    int levelStarsSoFar = level.GetCurrentStars();

                    if (includeOrks && !level.GetIsOrks())
                    { 
                        continue;
                    }
                    if (includeChaos && !level.GetIsChaos())
                    {
                        continue;
                    }
                    if (includeVehicles && !level.GetIsVehicles())
                    {
                        continue;
                    }
                    if (includeMeleeEnemies && !level.GetIsMeleeEnemies())
                    {
                        continue;
                    }

                    // We want to find this, because it's 'easier' - we haven't beaten a level to prerequisite this one yet
                    if (levelStarsSoFar < lowestStarsSoFar)
                    {
                        lowestStarsSoFar = levelStarsSoFar;
                        suggestedLevelIndex = levelIndex;                        
                    }
                }
            }
        }

        return suggestedLevelIndex;
    }

    //--------------------------------------------------
    // Find the mission with the least (nonzero) stars.
    // Used for recommending what mission to play.
    //--------------------------------------------------
    public GameDataLevel SuggestChapterMission(int maxStars = 0)
    {
        // A maxStars of 0 means no cap; otherwise levels already at or above maxStars are skipped,
        // so maxStars 3 ignores three-star levels. Ties go to the earliest level, and null is
        // returned when nothing qualifies.
        GameDataLevel suggestedLevel = null;

        int lowestStarsSoFar = int.MaxValue;
        // Skip prologue
        for (int chapterIndex = 1; chapterIndex < m_chapters.Count; chapterIndex++)
        {
            GameDataChapter chapter = m_chapters[chapterIndex];

            if (!chapter.IsAvailable())
            {
                continue;
            }

            for (int chapterLevelIndex = 0; chapterLevelIndex < chapter.GetNumLevels(); chapterLevelIndex++)
            {
                int levelIndex = chapter.GetLevelIndex(chapterLevelIndex);

                GameDataLevel level = GetInstance().GetLevel(levelIndex);
                if (level == null)
                    continue;

                if (!level.GetUnlocked() ||
                    (level.GetCurrentStars() >= maxStars && maxStars != 0))
                {
                    continue;
                }

                int levelStarsSoFar = level.GetCurrentStars();

                // We want to find this, because it's 'easier' - we haven't beaten a level to prerequisite this one yet
                if (levelStarsSoFar < lowestStarsSoFar)
                {
                    lowestStarsSoFar = levelStarsSoFar;
                    suggestedLevel = level;
                }
            }
        }

        return suggestedLevel;
    }

    //--------------------------------------------------
    // Find us a patrol, no restrictions
    //--------------------------------------------------
    public int SuggestPatrolMission()
    {
        // Returns the first patrol level, in patrol chapter order, whose first challenge is an
        // unlocked, recharged patrol. Returns -1 when there is none or when Patrols is locked.
        if (GetInstance().IsFeatureUnlocked(FeatureAccess.Patrols))
        {
            GameDataChapter patrols = GetInstance().GetPatrols();
            for (int chapterLevelIndex = 0; chapterLevelIndex < patrols.GetNumLevels(); chapterLevelIndex++)
            {
                int levelIndex = patrols.GetLevelIndex(chapterLevelIndex);

                GameDataLevel level = GetInstance().GetLevel(levelIndex);
                GameDataChallenge challenge0 = level.GetChallenge(0);
                GameDataPatrol patrol = challenge0 as GameDataPatrol;
                if (patrol != null && patrol.GetUnlocked() && patrol.HasRecharged())
                {
                    // Any patrol is good
                    return levelIndex;
                }
            }
        }

        return -1;
    }

    //--------------------------------------------------
    // Find a 0 starred mission. Prioritising the earlier the better
    //--------------------------------------------------
    public int SuggestUnplayedMissionIndex()
    {
        // Prioritise early until complete
        for (int chapterIndex = 0; chapterIndex < m_chapters.Count; chapterIndex++)
        {
            // Starts at chapter 0, so prologue levels can be suggested, and checks only the best
            // stars of challenge 0. Returns the first unlocked level at zero stars, or -1.
            GameDataChapter chapter = m_chapters[chapterIndex];
            if (!chapter.IsAvailable())
            {
                continue;
            }

            for (int chapterLevelIndex = 0; chapterLevelIndex < chapter.GetNumLevels(); chapterLevelIndex++)
            {
                int levelIndex = chapter.GetLevelIndex(chapterLevelIndex);

                GameDataLevel level = GetInstance().GetLevel(levelIndex);
                if (level == null)
                {
                    continue;
                }

                if (!level.GetUnlocked())
                {
                    continue;
                }

                int levelStarsSoFar = level.GetChallenge(0).GetBestStars();

                // First mission ever :)
                if (levelStarsSoFar == 0)
                {
                    return levelIndex;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Like SuggestUnplayedMissionIndex, but skips the prologue, judges by GetCurrentStars, and
    /// returns the level itself or null.
    /// </summary>
    public GameDataLevel SuggestUnplayedMission()
    {
        // Prioritise early until complete
        for (int chapterIndex = 1; chapterIndex < m_chapters.Count; chapterIndex++)
        {
            GameDataChapter chapter = m_chapters[chapterIndex];
            if (!chapter.IsAvailable())
            {
                continue;
            }

            for (int chapterLevelIndex = 0; chapterLevelIndex < chapter.GetNumLevels(); chapterLevelIndex++)
            {
                int levelIndex = chapter.GetLevelIndex(chapterLevelIndex);

                GameDataLevel level = GetInstance().GetLevel(levelIndex);
                if (level == null)
                {
                    continue;
                }

                if (!level.GetUnlocked())
                {
                    continue;
                }

                int levelStarsSoFar = level.GetCurrentStars();

                // First mission ever :)
                if (levelStarsSoFar == 0)
                {
                    return level;
                }
            }
        }
        return null;
    }

    //--------------------------------------------------
    // Find us a mission with the right minimum gearscore for this weapon
    //--------------------------------------------------
    public int SuggestMissionWithPreferredItem(ItemSubType itemSubtype)
    {
        // A level replaces the current choice only when it has both fewer best stars on challenge
        // 0 and a lower minimum gear score for the subtype; a level with no such condition counts
        // as 0. Once a level with 0 stars and 0 gear is chosen, no later level can replace it.
        int suggestedLevelIndex = -1;

        int lowestStarsSoFar = int.MaxValue;
        int lowestGeariness = int.MaxValue;
        // Skip prologue
        for (int chapterIndex = 1; chapterIndex < m_chapters.Count; chapterIndex++)
        {
            GameDataChapter chapter = m_chapters[chapterIndex];

            if (!chapter.IsAvailable())
            {
                continue;
            }

            for (int chapterLevelIndex = 0; chapterLevelIndex < chapter.GetNumLevels(); chapterLevelIndex++)
            {
                int levelIndex = chapter.GetLevelIndex(chapterLevelIndex);

                GameDataLevel level = GetInstance().GetLevel(levelIndex);
                if (level == null)
                    continue;

                if (!level.GetUnlocked())
                {
                    continue;
                }

                int levelStarsSoFar = level.GetChallenge(0).GetBestStars();
                GameDataLevelEntryConditions ec = level.GetChallenge(0).GetEntryConditions();
                int minGear = 0;
                if (ec != null)
                {
                    ItemSlotCondition slotCond = ec.GetSubTypeCondition(itemSubtype);
                    if (slotCond != null)
                    {
                        minGear = slotCond.m_gearScore;
                    }
                }

                // We want to find this, because it's 'easier' - we haven't beaten a level to prerequisite this one yet
                if (levelStarsSoFar < lowestStarsSoFar && minGear < lowestGeariness)
                {
                    lowestStarsSoFar = levelStarsSoFar;
                    lowestGeariness = minGear;
                    suggestedLevelIndex = levelIndex;
                }
            }
        }

        return suggestedLevelIndex;
    }

    //--------------------------------------------------
    // Find us an unplayed challenge (first objective platinum, but not the other
    //--------------------------------------------------
    public int SuggestMissionWithUnplayedObjective()
    {
        // Prioritise early until complete
        for (int chapterIndex = 0; chapterIndex < m_chapters.Count; chapterIndex++)
        {
            // Includes the prologue and every challenge of each level. Returns the first level
            // with an unlocked challenge at 0 best stars, or -1.
            GameDataChapter chapter = m_chapters[chapterIndex];
            if (!chapter.IsAvailable())
            {
                continue;
            }

            for (int chapterLevelIndex = 0; chapterLevelIndex < chapter.GetNumLevels(); chapterLevelIndex++)
            {
                int levelIndex = chapter.GetLevelIndex(chapterLevelIndex);

                GameDataLevel level = GetInstance().GetLevel(levelIndex);
                if (level == null)
                {
                    continue;
                }

                if (!level.GetUnlocked())
                {
                    continue;
                }

                for (int challengeIndex = 0; challengeIndex < level.GetChallenges().Count; challengeIndex++)
                {
                    GameDataChallenge challenge = level.GetChallenge(challengeIndex);

                    // Skip over challenges that aren't unlocked
                    if (challenge.GetUnlocked())
                    {
                        int challengeStarsSoFar = challenge.GetBestStars();

                        if (challengeStarsSoFar == 0)
                        {
                            return levelIndex;
                        }
                    }
                }

            }
        }
        return -1;
    }

    //--------------------------------------------------
    // Famous 10 - this will find the appropriate mission/objective to play
    //--------------------------------------------------
    public int SuggestBestMissionAndChallenge(bool includeCampaignObjectives, out int outChallengeID)
    {
        int suggestedLevelIndex = -1;
        int suggestedLevelChallengeID = -1;

        // Starting at 3 means only challenges below three best stars are considered. The strict
        // comparison keeps the earliest challenge at the lowest star count, and with no candidate
        // both the result and outChallengeID are -1.
        int lowestStarsSoFar = 3;

        // Skip prologue
        for (int chapterIndex = 1; chapterIndex < m_chapters.Count; chapterIndex++)
        {
            GameDataChapter chapter = m_chapters[chapterIndex];

            if (!chapter.IsAvailable())
            {
                continue;
            }

            for (int chapterLevelIndex = 0; chapterLevelIndex < chapter.GetNumLevels(); chapterLevelIndex++)
            {
                int levelIndex = chapter.GetLevelIndex(chapterLevelIndex);

                GameDataLevel level = GetInstance().GetLevel(levelIndex);
                if (level == null)
                    continue;

                if (!level.GetUnlocked())
                {
                    continue;
                }

                // Patrols show up in this chapter, because of the det order. We dont want them to be included here
                int skipChallenges = includeCampaignObjectives ? 0 : 1;
                // When includeCampaignObjectives is false, the loop starts at challenge 1 and
                // leaves out each level's first challenge.
                for (int challengeIndex = skipChallenges; challengeIndex < level.GetChallenges().Count; challengeIndex++)
                {
                    GameDataChallenge challenge = level.GetChallenge(challengeIndex);

                    // Skip over challenges that aren't unlocked
                    if (challenge.GetUnlocked())
                    {
                        int challengeStarsSoFar = challenge.GetBestStars();

                        // We want to find this, because it's 'easier' - we haven't beaten a level to prerequisite this one yet
                        if (challengeStarsSoFar < lowestStarsSoFar)
                        {
                            suggestedLevelIndex = levelIndex;
                            suggestedLevelChallengeID = challengeIndex;
                            lowestStarsSoFar = challengeStarsSoFar;
                        }
                    }
                }

            }
        }

        outChallengeID = suggestedLevelChallengeID;

        return suggestedLevelIndex;
    }

    //--------------------------------------------------
    //--------------------------------------------------
    void OnPeriodicChallengesRefreshed()
    {
        // update MP PC
        GameDataPeriodicChallengeBase multiplayerPC = GetInstance().GetPeriodicChallengeCollection().GetChallengeByID("Multiplayer");
        // If the refreshed collection has no Multiplayer challenge, the multiplayer data keeps its
        // previous one.
        if (multiplayerPC != null)
        {
            GetMultiplayerData().SetMultiplayerPeriodicChallenge(multiplayerPC);
        }
    }
}
