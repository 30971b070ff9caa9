/*
 * Drives the in-game HUD for one level. LateInit and Reset set up or clear the HUD, and Update
 * runs every frame to sync the cinematic versus gameplay roots, weapon cooldowns, health warnings,
 * weapon-lockout fades and combat-number decay. Pooled elements (crosshairs, threat and melee
 * indicators, locked-target markers, floating text, combat text and objectives) are allocated from
 * PTPoolManager and parented under this HUD's roots. Reset destroys the pooled children, apart
 * from inactive objectives. Multiplayer adds fury meters, level texts, a melee warning and
 * win/loss banners. The banners appear once per level, are triggered by Update, and are re-armed
 * by HideMultiplayerBanners.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HUD : PTUIScreen
{
    /// <summary>
    /// CheckForShieldBlockTaps reads this flag and only lets non-melee threat indicators be blocked
    /// while it is true; ToggleAbilityToBlockWithShield sets it.
    /// </summary>
    private bool m_AllowedToBlockShield = true; // derived from objectives

    public TextMeshProUGUI m_HUDDebugText;
    public TextMeshProUGUI m_MeleeDebugPlayerDmg;
    public TextMeshProUGUI m_MeleeDebugEnemyDmg;
    public TextMeshProUGUI m_MeleeDebugDifficulty;
    public TextMeshProUGUI m_MeleeDebugCam;

    public GameObject m_HUDRoot_Gameplay;
    public GameObject m_HUDRoot_Letterboxed;
    public GameObject m_HUDRoot_Dialogue;

    /// <summary>
    /// Indexed by casting ECrosshairType to int in SetCrosshairState, so the array order must match
    /// the enum order: MachineGun, BattleCannon, LockOn, GatlingCannon.
    /// </summary>
    public GameObject[] m_CrosshairTemplates;
    public GameObject m_CrosshairParent;

    public GameObject m_ScoreboxRoot;
    public GameObject m_TimerRoot;
    public GameObject m_ShieldChargesRoot;

    public GameObject m_PlayerHealthRoot;

    public HUDThreatIndicator m_ThreatIndicatorTemplate;
    public HUDThreatIndicator m_MeleeIndicatorTemplate;
    public HUDFloatingText m_FloatingTextTemplate;
    public HUDLockedTarget m_LockedTargetTemplate;
    public GameObject m_ThreatIndicatorParent;

    public HUDCombatText m_CombatTextTemplate;
    public GameObject m_CombatTextParent;

    public CanvasScaler m_CanvasScaler;

    public GameObject m_WeaponButtonsRoot;
    public HUDCooldownSet m_CannonCooldowns;
    public HUDCooldownSet m_CarapaceCooldowns;
    public HUDCooldownSet m_StubberCooldowns;
    /// <summary>
    /// The three weapon cooldowns are chosen in LateInit from the player's weapon subtypes and can
    /// be null, which is why Update checks each one before processing it.
    /// </summary>
    private HUDCooldown m_CannonWeaponCooldown;
    private HUDCooldown m_CarapaceWeaponCooldown;
    private HUDCooldown m_StubberWeaponCooldown;
    public GameObject m_TryOtherWeaponsPanel;
    public GameObject m_WeaponOverHeatingPanel;

    public HUDCooldown m_ShieldCooldown;
    public GameObject m_ShieldAmmoHint;
    public GameObject m_cutsceneWeaponsDisabled;
    public GameObject m_meleeWeaponsDisabled;
    /// <summary>
    /// Counts down in unscaled seconds from 3.0 after a weapon-lockout message is triggered; during
    /// its last second it drives the fade of both lockout panels.
    /// </summary>
    private float m_weaponDisabledInfoTimer;

    public HUDHealthBar m_HealthBar;
    public HUDEnemyHealthBar m_EnemyHealthBar;
    public HUDFloatingHealthBars m_FloatingHealthBars;
    /// <summary>
    /// Set once in LateInit from the player's stored structural integrity and cleared after the
    /// single warning flash in Update.
    /// </summary>
    private bool m_needToFlashHealthbar;
    /// <summary>
    /// Delay in seconds, set to 2.0 in LateInit, before the low-health warning flash may play.
    /// </summary>
    private float m_minTimeBeforeHealthBarWarning;

    public GameObject m_MeleeIndicatorsRoot;
    public HUDMeleeTimingIndicator m_MeleeTimingIndicator;

    /// <summary>
    /// Inactive originals, one per EHUDObjectiveLayout; AddObjective clones them and never shows
    /// them directly.
    /// </summary>
    public HUDObjective[] m_ObjectiveTemplates;
    public GameObject m_ObjectivesRoot;
    public HUDCheckpointNotification m_CheckpointNotification;

    public HUDMissionDialog m_DialogPopups;
    public HUDBuffBar m_BuffBar;
    public HUDPause m_PauseBtn;
    private Camera m_HUDCamera;
    private BaseCrosshair m_CurrentCrosshair;
    private bool m_bCinematic;
    private bool m_multiplayerBannersShown;
    private AttackableObject m_currentTarget;
    /// <summary>
    /// The pooled combat-number object that is being reused for m_currentTarget while
    /// ContinuousStream hits keep arriving.
    /// </summary>
    private GameObject m_currentCombatNumber;
    /// <summary>
    /// Seconds since the last ContinuousStream hit on m_currentTarget; Update clears the target
    /// once this reaches m_targetDecayTime.
    /// </summary>
    private float m_targetTimer;
    /// <summary>
    /// With 0.5, a stream of hits on one target keeps reusing one number as long as the gaps
    /// between hits stay under half a second; a longer gap makes the next hit allocate a new
    /// number.
    /// </summary>
    private float m_targetDecayTime = 0.5f;

    [HeaderAttribute("Multiplayer")]
    [SerializeField] private GameObject m_MultiplayerElementsRoot = null;
    [SerializeField] private HUDFuryMeter m_playerFuryMeter = null;
    [SerializeField] private HUDFuryMeter m_opponentFuryMeter = null;
    [SerializeField] private DrateLinMeshPro m_playerLevelText = null;
    [SerializeField] private DrateLinMeshPro m_opponentLevelText = null;
    [SerializeField] private GameObject[] m_hiddenInMultiplayer = null; // warnings, conversations, etc.
    [SerializeField] private HUDMPMeleeWarning m_multiplayerMeleeWarning = null;
    [SerializeField] private GameObject m_multiplayerWinBannersRoot = null;
    [SerializeField] private DrateLinMeshPro m_multiplayerWinSubText = null;
    [SerializeField] private GameObject m_multiplayerLossBannersRoot = null;
    [SerializeField] private DrateLinMeshPro m_multiplayerLossSubText = null;

    // Disables all objective templates on screen
    private void Awake()
    {
        // The templates start hidden so that only the clones made by AddObjective ever show on
        // screen.
        foreach (HUDObjective objective in m_ObjectiveTemplates)
        {
            objective.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Must run before Update relies on m_HUDCamera or the cooldowns. It shows the HUD, applies the
    /// global HideHUD alpha to all four canvas groups, and starts in non-melee mode. It also picks
    /// the cooldown widgets for the equipped weapon subtypes, hides the score, timer, shield and
    /// health elements in the prologue, and configures multiplayer-only elements.
    /// </summary>
    public void LateInit()
    {
        base.gameObject.SetActive(true);

        var digitalHudCanvasGroup = m_HUDRoot_Gameplay.GetComponent<CanvasGroup>();
        var letterBoxHudCanvasGroup = m_HUDRoot_Letterboxed.GetComponent<CanvasGroup>();
        var dialogueCanvasGroup = m_HUDRoot_Dialogue.GetComponent<CanvasGroup>();
        var multiplayerElementsCanvasGroup = m_MultiplayerElementsRoot.GetComponent<CanvasGroup>();
        // HideHUD fades the roots to alpha 0 but leaves them active, so their scripts keep running
        // while they are invisible.
        float alphaVal = GameData.GetInstance().HideHUD ? 0.0f : 1.0f;
        digitalHudCanvasGroup.alpha = alphaVal;
        letterBoxHudCanvasGroup.alpha = alphaVal;
        dialogueCanvasGroup.alpha = alphaVal;
        multiplayerElementsCanvasGroup.alpha = alphaVal;

        m_HUDCamera = PTUIScreenManager.GetBackgroundCamera();
        // Starts the HUD with the weapon buttons shown and the melee indicators hidden.
        SetMeleeMode(false);

        PlayerStats playerStats = GameData.GetInstance().GetPlayerData().GetStats();
        // SelectWeapon returns the cooldown widget that matches the subtype; the returned
        // reference is what Update feeds each frame.
        m_CannonWeaponCooldown = m_CannonCooldowns.SelectWeapon(playerStats.m_cannonSubtype);
        m_CarapaceWeaponCooldown = m_CarapaceCooldowns.SelectWeapon(playerStats.m_carapaceSubtype);
        m_StubberWeaponCooldown = m_StubberCooldowns.SelectWeapon(playerStats.m_gunSubtype);

        AudioBankSetup setup = gameObject.GetComponent<AudioBankSetup>();
        if (setup != null)
        {
            setup.Initialize();
        }

        bool prologue = GameData.GetInstance().IsPrologueActive();
        m_ScoreboxRoot.SetActive(!prologue);
        m_TimerRoot.SetActive(!prologue);
        m_ShieldChargesRoot.SetActive(!prologue);
        m_PlayerHealthRoot.SetActive(!prologue);

        // Evaluated once per LateInit, so any health change after this point does not re-arm the
        // warning flash.
        m_needToFlashHealthbar = CheckIfNeedToFlashHealthBar();
        m_minTimeBeforeHealthBarWarning = 2.0f;

        bool isMultiplayer = GameData.GetInstance().IsMultiplayerActive();
        m_MultiplayerElementsRoot.SetActive(isMultiplayer);
        // Each listed object is active exactly when the game is not multiplayer, the reverse of
        // m_MultiplayerElementsRoot.
        if (m_hiddenInMultiplayer != null)
        {
            foreach (var go in m_hiddenInMultiplayer)
            {
                go.SetActive(!isMultiplayer);
            }
        }
        if (isMultiplayer)
        {
            m_playerLevelText.text = Game.GetInstance().GetPlayer().GetLevel().ToString();
            m_opponentLevelText.text = GameData.GetInstance().GetMultiplayerData().GetCurrentOpponent().KnightLevel.ToString();
            m_multiplayerMeleeWarning.Init();
        }
        
        // Hides both banners and re-arms m_multiplayerBannersShown so that Update can show a
        // result again for the new level.
        HideMultiplayerBanners();
    }

    /// <summary>
    /// Clears the HUD between runs. DespawnPoolableChildren calls Destroy, which Unity defers to
    /// the end of the frame, so the objects vanish after this call returns. The last two steps
    /// match the end of LateInit: non-melee mode and hidden banners with the shown flag cleared.
    /// </summary>
    public void Reset()
    {
        DespawnPoolableChildren(m_ThreatIndicatorParent);
        DespawnPoolableChildren(m_CrosshairParent);
        DespawnPoolableChildren(m_CombatTextParent);
        // Passing true spares inactive children. AddObjective places objective clones next to
        // their inactive templates, so any template that is a PTPoolable child of this root
        // survives the reset.
        DespawnPoolableChildren(m_ObjectivesRoot, true);
        m_DialogPopups.Reset();
        m_HealthBar.Reset();
        m_EnemyHealthBar.Reset();
        m_BuffBar.Reset();
        m_FloatingHealthBars.Reset();
        SetMeleeMode(false);
        HideMultiplayerBanners();
    }

    public void Update()
    {
        Game game = Game.GetInstance();
        Player player = game.GetPlayer();

        if (player == null)
        {
            // don't have a player yet, maybe need to wait for Awake to be called for the initializer
            return;
        }

        // While the level is ending, m_bCinematic keeps its last value, so the HUD layout is
        // frozen as it was when the ending began.
        bool isLevelEnding = game.GetLevelManager().IsLevelEnding();
        bool isMultiplayer = game.IsInMultiplayer();

        if (!isLevelEnding)
        {
            m_bCinematic = IsCinematicViewActive();
        }

        // Both roots are compared against their current state first, so SetActive is only called
        // when the cinematic state actually flips. The letterbox root is active during cinematics
        // and the gameplay root at all other times.
        if (m_HUDRoot_Letterboxed.activeSelf != m_bCinematic)
        {
            m_HUDRoot_Letterboxed.SetActive(m_bCinematic);
        }

        if (m_HUDRoot_Gameplay.activeSelf == m_bCinematic)
        {
            m_HUDRoot_Gameplay.SetActive(!m_bCinematic);
        }

        // MULTIPLAYER: delayed show of win/loss banners until melee pause is done
        if (!m_multiplayerBannersShown && isMultiplayer && isLevelEnding)
        {
            if (game.GetLevelManager().GetLevelOutcome() == LevelOutcome.Success)
            {
                ShowMultiplayerVictoryBanners();
            }
            else
            {
                ShowMultiplayerDefeatBanners();
            }
            m_multiplayerBannersShown = true;
        }

        if (m_CannonWeaponCooldown != null)
        {
            m_CannonWeaponCooldown.Process(player.GetPrimaryWeaponCooldown());
        }

        if (m_CarapaceWeaponCooldown != null) 
        {
            m_CarapaceWeaponCooldown.Process(player.GetSpecialWeaponCooldown());
        }

        if (m_StubberWeaponCooldown != null) 
        {
            m_StubberWeaponCooldown.Process(player.GetStubberWeaponCooldown());
        }

        // Unlike the weapon cooldowns, the shield cooldown is a serialized reference and is
        // processed every frame without a null check.
        m_ShieldCooldown.Process(player.GetShield().GetCooldown());
        m_HealthBar.Process(player);
        m_EnemyHealthBar.Process();
        m_BuffBar.Process(Time.deltaTime);

        // Counts the 2-second grace period down to zero or slightly below; after that, the flash
        // below waits only for the cinematic view to end.
        if (m_minTimeBeforeHealthBarWarning > 0.0f) 
        {
            m_minTimeBeforeHealthBarWarning -= Time.deltaTime;
        }

        if (m_needToFlashHealthbar && !m_bCinematic && m_minTimeBeforeHealthBarWarning <= 0.0f)
        {
            m_HealthBar.TriggerWarningFlash();
            m_needToFlashHealthbar = false;
        }

        // Show/hide floating health bar above the current opponent 
        AttackableObjectReference currentEnemyRef = AttackableObjectManager.GetCurrentEnemyForHealthBar();
        
        if (currentEnemyRef != null)
        {
            m_FloatingHealthBars.ActivateBar(currentEnemyRef);
        }
        
        if (m_weaponDisabledInfoTimer > 0.0f)
        {
            // Unscaled time keeps the message fading even when Time.timeScale is slowed or zero,
            // for example during melee or pause.
            m_weaponDisabledInfoTimer -= Time.unscaledDeltaTime;
            // The alpha equals the remaining time, so the panel shows at full alpha for two
            // seconds and then fades linearly. Example: a timer at 0.4 gives an alpha of 0.4 on
            // the panel and on its first child, which must both exist.
            if (m_weaponDisabledInfoTimer <= 1.0f)
            {
                if (m_meleeWeaponsDisabled.activeSelf == true)
                {
                    m_meleeWeaponsDisabled.GetComponent<CanvasRenderer>().SetAlpha(m_weaponDisabledInfoTimer);
                    m_meleeWeaponsDisabled.transform.GetChild(0).GetComponent<CanvasRenderer>().SetAlpha(m_weaponDisabledInfoTimer);
                }
                
                if (m_cutsceneWeaponsDisabled.activeSelf == true)
                {
                    m_cutsceneWeaponsDisabled.GetComponent<CanvasRenderer>().SetAlpha(m_weaponDisabledInfoTimer);
                    m_cutsceneWeaponsDisabled.transform.GetChild(0).GetComponent<CanvasRenderer>().SetAlpha(m_weaponDisabledInfoTimer);
                }
            }

            // Both panels are hidden together because they share one timer, whichever of them was
            // triggered.
            if (m_weaponDisabledInfoTimer <= 0.0f)
            {
                m_meleeWeaponsDisabled.SetActive(false);

                m_cutsceneWeaponsDisabled.SetActive(false);
            }
        }

        if (isMultiplayer && m_multiplayerMeleeWarning.IsVisible())
        {
            UpdateMeleeWarningColor();
        }

        // Decay of the ContinuousStream combat number: the timer grows while the target stays set,
        // and SpawnCombatText resets it on each hit. Once it reaches 0.5 s, the next stream hit
        // allocates a fresh number.
        if (m_currentTarget != null)
        {
            if (m_targetTimer >= m_targetDecayTime)
            {
                m_currentCombatNumber = null;
                m_currentTarget = null;
                m_targetTimer = 0.0f;
            }
            else
            {
                m_targetTimer += Time.deltaTime;
            }
        }
    }

    public void TriggerHitFlash(AttackInfo atk)
    {
        m_HealthBar.TriggerHitFlash(atk);
    }

    /// <summary>
    /// Compares stored structural integrity against three bands built from the StrInt values: below
    /// MH is level 3, below the midpoint of TFP and MH is level 2, and below TFP is level 1. With
    /// illustrative values TFP 100 and MH 40, the midpoint is 70, so 50 HP gives level 2 and 85 HP
    /// gives level 1. Any level above 0 requests the flash, except in a periodic challenge.
    /// </summary>
    private bool CheckIfNeedToFlashHealthBar()
    {
        float playerHp = GameData.GetInstance().GetPlayerData().GetStructuralIntegrity();
        int nLvl = 0;
        if (playerHp < CoreValues.Get().StrInt.MH)
        {
            // red , 3 
            nLvl = 3;
        }
        else if (playerHp < (CoreValues.Get().StrInt.TFP + CoreValues.Get().StrInt.MH) / 2.0f)
        {
            // yellow , 2
            nLvl = 2;
        }
        else if (playerHp < CoreValues.Get().StrInt.TFP)
        {
            // blue , 1
            nLvl = 1;
        }
        //-- Always disable the blinking if we are in challenge mode
        if (GameData.GetInstance().IsPeriodicChallengeActive())
        {
            nLvl = 0;
        }

        return (nLvl > 0);
    }

    /// <summary>
    /// The debug text visibility is only refreshed when melee mode is entered; leaving melee mode
    /// hides the whole indicators root instead. The melee indicators and the weapon buttons are
    /// always shown in opposite states.
    /// </summary>
    public void SetMeleeMode(bool bEnable)
    {
        if (bEnable)
        {
            bool showDebugText = GameData.GetInstance().MeleeDebugTextEnabled;
            m_MeleeDebugPlayerDmg.gameObject.SetActive(showDebugText);
            m_MeleeDebugEnemyDmg.gameObject.SetActive(showDebugText);
            m_MeleeDebugDifficulty.gameObject.SetActive(showDebugText);
            m_MeleeDebugCam.gameObject.SetActive(showDebugText);
        }
        m_MeleeIndicatorsRoot.SetActive(bEnable);
        m_WeaponButtonsRoot.SetActive(!bEnable);
    }

    public void ToggleMeleeBar(bool bEnabled)
    {
        m_MeleeIndicatorsRoot.SetActive(bEnabled);
    }

    public void InitMeleeTimingIndicator(bool bEnemyFirstStrike, float fNormalizedHitWindowSize, float fNormalizedCritWindowSize)
    {
        m_MeleeTimingIndicator.Init(bEnemyFirstStrike, fNormalizedHitWindowSize, fNormalizedCritWindowSize);
    }

    public void UpdateMeleeTimingIndicator(float fNormalisedTimeOffset)
    {
        m_MeleeTimingIndicator.SetState(fNormalisedTimeOffset);
    }

    public void SetMeleeTimingIndicatorResult(EMeleeOutcomeType outcome)
    {
        m_MeleeTimingIndicator.SetOutcome(outcome);
    }
    
    public void SetDetailedMeleeDescriptionActive(bool bEnabled)
    {
        m_MeleeTimingIndicator.SetDetailedMeleeDescriptionActive(bEnabled);
    }

    /// <summary>
    /// Only children with a PTPoolable component are destroyed; other children are left untouched.
    /// Indices stay valid while looping because Destroy takes effect at the end of the frame, so
    /// childCount does not shrink during the loop.
    /// </summary>
    private void DespawnPoolableChildren(GameObject parent, bool bOnlyEnabledObjects = false)
    { 
        for (int i = 0; i < parent.transform.childCount; i++)
        {
            PTPoolable pt = parent.transform.GetChild(i).GetComponent<PTPoolable>();
            if (pt != null)
            {
                if (bOnlyEnabledObjects == false || pt.gameObject.activeSelf == true )
                {
                    Destroy(pt.gameObject);
                }
            }
        } 
    }

    /// <summary>
    /// Casts a physics ray from the HUD camera, which is set in LateInit, up to 1000 units against
    /// the HUD layer mask. A HUD element only counts if it has a 3D collider on that layer.
    /// </summary>
    public bool IsTouchOverHUDButton(Vector2 vTouchScreenPos) // I know mouse button is not a touch, however
    {
        Ray ray = m_HUDCamera.ScreenPointToRay(new Vector3(vTouchScreenPos.x, vTouchScreenPos.y, 0));
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit, 1000f, LayerHelper.HUDLayerMask()))
        {
            return true;
        }

        return false;
    }

    public void PauseButtonPressed()
    {
        Game.GetInstance().PauseButtonPressed();
    }

    public bool PauseButtonEnabled()
    {
        return m_PauseBtn.IsEnabled();
    }

    public void SetDebugText(string strDebug)
    {
        m_HUDDebugText.text = strDebug;
        m_HUDDebugText.gameObject.SetActive(true);
    }

    /// <summary>
    /// Charges and the reason key are computed even for deactivation, because
    /// BaseCrosshair.SetState takes them in both cases. hasAmmo always reads the primary weapon's
    /// charges, whatever eType is. MachineGun shows the reloading key; every other type shows the
    /// no-ammo key.
    /// </summary>
    public void SetCrosshairState(ECrosshairType eType, bool bActive, Vector2 vScreenPos, float fColorLerp = 0.0f, float fOverheatFactor = 0.0f, float fZoomTimer = -1.0f, bool deactivateImmediatly = false)
    {
        var player = Game.GetInstance().GetPlayer();
        bool hasAmmo = player.GetPrimaryWeaponCooldown().GetNumCharges() > 0;
        var reason = eType == ECrosshairType.MachineGun ? "STRHUD_RELOADING" : "STRHUD_NO_AMMO";

        if (!bActive)
        {
            // The bool cast uses Unity's object test, which is also false for a destroyed
            // crosshair. The reference is dropped afterwards, so the next activation allocates a
            // new one.
            if ((bool) m_CurrentCrosshair)
            {   
                m_CurrentCrosshair.SetState(false, Vector2.zero, hasAmmo, fColorLerp, fOverheatFactor, fZoomTimer, reason, deactivateImmediatly);
                m_CurrentCrosshair = null;
            }
        }
        else
        {
            // eType only picks the template when no crosshair is held. A later call with a
            // different type while one is active keeps and updates the existing crosshair.
            if (m_CurrentCrosshair == null)
            {
                m_CurrentCrosshair = PTPoolManager.AllocFromPool(m_CrosshairTemplates[(int)eType]).GetComponent<BaseCrosshair>();
                m_CurrentCrosshair.transform.SetParent(m_CrosshairParent.transform, false);
                m_CurrentCrosshair.transform.localScale = Vector3.one;
                m_CurrentCrosshair.gameObject.SetActive(true);
            }

            if ((bool)m_CurrentCrosshair)
            {
                Vector2 vCanvasPos = ScreenCoordsToCanvasCoords(vScreenPos);
                m_CurrentCrosshair.SetState(true, vCanvasPos, hasAmmo, fColorLerp, fOverheatFactor, fZoomTimer, reason, false);
            }
        }
    }

    /// <summary>
    /// Maps screen pixels to canvas units, assuming the canvas is scaled to match the reference
    /// height, so the canvas width follows the screen aspect ratio. Example: a 1920x1080 screen
    /// with a reference height of 720 maps (960, 540) to (0.5, 0.5), then with a width of 720 ×
    /// 1.777… = 1280 to (640, 360). Both spaces measure from the bottom-left.
    /// </summary>
    public Vector2 ScreenCoordsToCanvasCoords(Vector2 vScreenPos)
    {
        // Convert to 0-1 range
        Vector2 vCanvasCoords = new Vector2(vScreenPos.x / Screen.width, vScreenPos.y / Screen.height);

        // Convert to canvas space
        float defaultHeight = m_CanvasScaler.referenceResolution.y;
        float aspectRatio = (float)Screen.width / (float)Screen.height;

        float HUDwidth = defaultHeight * aspectRatio;
        float HUDheight = defaultHeight;

        vCanvasCoords.x *= HUDwidth;
        vCanvasCoords.y *= HUDheight;

        return vCanvasCoords;
    }

    public void OnGameOver()
    {   
    }

    /// <summary>
    /// The three Alloc methods share one pattern: take an object from the pool, parent it under
    /// m_ThreatIndicatorParent without keeping world position, reset its scale and position,
    /// activate it and return its component. The caller then positions and manages it.
    /// </summary>
    public HUDThreatIndicator AllocThreatIndicator()
    {
        GameObject goTH = PTPoolManager.AllocFromPool(m_ThreatIndicatorTemplate.gameObject);

        goTH.transform.SetParent(m_ThreatIndicatorParent.transform, false);
        goTH.transform.localScale = Vector3.one;
        goTH.transform.localPosition = Vector3.zero;
        goTH.SetActive(true);

        HUDThreatIndicator newInd = goTH.GetComponent<HUDThreatIndicator>();

        return newInd;
    }

    public HUDThreatIndicator AllocMeleeIndicator()
    {
        GameObject goTH = PTPoolManager.AllocFromPool(m_MeleeIndicatorTemplate.gameObject);

        goTH.transform.SetParent(m_ThreatIndicatorParent.transform, false);
        goTH.transform.localScale = Vector3.one;
        goTH.transform.localPosition = Vector3.zero;
        goTH.SetActive(true);

        HUDThreatIndicator newInd = goTH.GetComponent<HUDThreatIndicator>();

        return newInd;
    }

    public HUDLockedTarget AllocLockedTargetIndicator()
    {
        GameObject goTH = PTPoolManager.AllocFromPool(m_LockedTargetTemplate.gameObject);

        goTH.transform.SetParent(m_ThreatIndicatorParent.transform, false);
        goTH.transform.localScale = Vector3.one;
        goTH.transform.localPosition = Vector3.zero;
        goTH.SetActive(true);

        HUDLockedTarget newInd = goTH.GetComponent<HUDLockedTarget>();

        return newInd;
    }

    /// <summary>
    /// Returns the first child of the indicator parent that has a HUDThreatIndicator, lies within
    /// 100 canvas units of the tap and reports ThreatBlocked. Melee indicators always qualify;
    /// other indicators only qualify when m_AllowedToBlockShield is true. The test uses the
    /// indicators' localPosition, so it matches only if the parent's local origin lines up with the
    /// canvas coordinates.
    /// </summary>
    public HUDThreatIndicator CheckForShieldBlockTaps(Vector2 vScreenPos)
    {
        Vector2 vCanvasPos = ScreenCoordsToCanvasCoords(vScreenPos);

        // Loop through threat indicators 
        int nNumTH = m_ThreatIndicatorParent.transform.childCount;

        for (int i = 0; i < nNumTH; i++)
        {
            HUDThreatIndicator TH = m_ThreatIndicatorParent.transform.GetChild(i).GetComponent<HUDThreatIndicator>();
            if (TH != null)
            {
                Vector3 vTH = TH.transform.localPosition;
                float dx = vTH.x - vCanvasPos.x;
                float dy = vTH.y - vCanvasPos.y;

                float fDist = Mathf.Sqrt((dx * dx) + (dy * dy));
                float fTouchThreshold = 100.0f; // indicator diameter(76) slightly rounded up

                // The comparison is strict. Example: an indicator at (300, 200) and a tap at
                // canvas (360, 280) give dx −60 and dy −80, a distance of exactly 100, so the tap
                // misses.
                if (fDist < fTouchThreshold)
                {
                    if (TH.ThreatBlocked())
                    {
                        if (TH.m_IsMelee)
                        {
                            return TH;
                        }
                        else if (m_AllowedToBlockShield)
                        {
                            return TH;
                        }
                    }
                }
            }
        }
        return null;
    }

    public void SpawnFloatingText(string strMsg, Color col, Vector2 vPos)
    {
        GameObject goFT = PTPoolManager.AllocFromPool(m_FloatingTextTemplate.gameObject);

        goFT.transform.SetParent(m_ThreatIndicatorParent.transform, false);
        goFT.transform.localScale = Vector3.one;
        goFT.transform.localPosition = new Vector3(vPos.x, vPos.y, 0.0f);
        goFT.SetActive(true);

        HUDFloatingText ft = goFT.GetComponent<HUDFloatingText>();
        ft.Init(strMsg, col);
    }

    /// <summary>
    /// Non-stream styles always allocate a new number. ContinuousStream reuses
    /// m_currentCombatNumber while hits land on the same target within m_targetDecayTime, and Init
    /// is called again on it with the new damage. A null target never matches, because
    /// m_currentTarget stays null, so each null-target stream hit allocates a new number.
    /// </summary>
    public void SpawnCombatText(Vector3 vWorldPos, int damage, HUDCombatText.Style eStyle, bool bCrit, AttackableObject target = null)
    {
        GameObject goCBT;
        if (eStyle == HUDCombatText.Style.ContinuousStream)
        {
            // if this is a new target, generate a new combat number
            if (m_currentTarget == null || m_currentTarget != target)
            {
                goCBT = PTPoolManager.AllocFromPool(m_CombatTextTemplate.gameObject);
                m_currentCombatNumber = goCBT;
                m_currentTarget = target;
            }
            // if this target has alread been spawned a number, just increment the 
            // damage dealt to it
            else
            {
                goCBT = m_currentCombatNumber;
            }
            m_targetTimer = 0.0f;
        }
        else
        {
            goCBT = PTPoolManager.AllocFromPool(m_CombatTextTemplate.gameObject);
        }

        // This also runs for a reused number; re-parenting under the same parent and re-activating
        // it leaves it where it is.
        goCBT.transform.SetParent(m_ThreatIndicatorParent.transform, false);
        goCBT.transform.localScale = Vector3.one;
        goCBT.SetActive(true);

        HUDCombatText cbt = goCBT.GetComponent<HUDCombatText>();

        cbt.Init(vWorldPos, damage, eStyle, bCrit);
    }

    /// <summary>
    /// The loop does not break, so when several templates share a layout, the last one wins. The
    /// clone copies the template's parent and local transform, so it appears exactly where the
    /// inactive template sits, and Activate shows it.
    /// </summary>
    public HUDObjective AddObjective(EHUDObjectiveLayout eLayout)
    {
        HUDObjective template = null;

        for (int i = 0; i < m_ObjectiveTemplates.Length; i++)
        {
            if (m_ObjectiveTemplates[i].Layout == eLayout)
            {
                template = m_ObjectiveTemplates[i];
            }
        }

        GameObject goOBJ = PTPoolManager.AllocFromPool(template.gameObject);

        goOBJ.transform.SetParent(template.transform.parent, false);
        goOBJ.transform.localPosition = template.transform.localPosition;
        goOBJ.transform.localRotation = template.transform.localRotation;
        goOBJ.transform.localScale = template.transform.localScale;

        HUDObjective newObjective = goOBJ.GetComponent<HUDObjective>();
        newObjective.Activate();

        return newObjective;
    }

    public void ShowCheckpointReached()
    {
        m_CheckpointNotification.Show();
    }

    public void ClearDialogPopups()
    {
        m_DialogPopups.ClearDialogs();
    }

    public HUDPause GetPauseButton()
    {
        return m_PauseBtn;
    }

    /// <summary>
    /// Default maps to the stubber set. Any weapon type not listed in the switch is ignored.
    /// </summary>
    public void ToggleCooldownSet(SelectedWeaponType weaponType, bool bEnabled)
    {
        switch (weaponType)
        {
            case SelectedWeaponType.Default:
                m_StubberCooldowns.ToggleCooldownSet(bEnabled);
                break;
            case SelectedWeaponType.PrimaryCannon:
                m_CannonCooldowns.ToggleCooldownSet(bEnabled);
                break;
            case SelectedWeaponType.CarapaceWeapon:
                m_CarapaceCooldowns.ToggleCooldownSet(bEnabled);
                break;       
        }
    }

    /// <summary>
    /// Enabling the out-of-ammo panel for one weapon first clears it on the other two, so at most
    /// one of these panels is turned on at a time. Disabling only touches the named weapon. The
    /// selected weapon's cooldown is used without a null check, unlike the other two.
    /// </summary>
    public void ToggleCooldownSetOutOfAmmo(SelectedWeaponType weaponType, bool bEnabled, bool highlightWeaponCooldown = false)
    {
        switch (weaponType)
        {
            case SelectedWeaponType.Default:
                if ((m_CannonWeaponCooldown != null) && true == bEnabled)
                    m_CannonWeaponCooldown.ToggleOutOfAmmoPanel(false);
                if ((m_CarapaceWeaponCooldown != null) && true == bEnabled)
                    m_CarapaceWeaponCooldown.ToggleOutOfAmmoPanel(false);
                m_StubberWeaponCooldown.ToggleOutOfAmmoPanel(bEnabled);
                if (highlightWeaponCooldown)
                    m_StubberWeaponCooldown.TriggerHighlight(3.0f);
                break;
            case SelectedWeaponType.PrimaryCannon:
                if ((m_StubberWeaponCooldown != null) && true == bEnabled)
                    m_StubberWeaponCooldown.ToggleOutOfAmmoPanel(false);
                if ((m_CarapaceWeaponCooldown != null) && true == bEnabled)
                    m_CarapaceWeaponCooldown.ToggleOutOfAmmoPanel(false);
                m_CannonWeaponCooldown.ToggleOutOfAmmoPanel(bEnabled);
                if (highlightWeaponCooldown)
                    m_CannonWeaponCooldown.TriggerHighlight(3.0f);
                break;
            case SelectedWeaponType.CarapaceWeapon:
                if ((m_StubberWeaponCooldown != null) && true == bEnabled)
                    m_StubberWeaponCooldown.ToggleOutOfAmmoPanel(false);
                if ((m_CannonWeaponCooldown != null) && true == bEnabled)
                    m_CannonWeaponCooldown.ToggleOutOfAmmoPanel(false);
                m_CarapaceWeaponCooldown.ToggleOutOfAmmoPanel(bEnabled);
                if (highlightWeaponCooldown)
                    m_CarapaceWeaponCooldown.TriggerHighlight(3.0f);
                break;
        }
    }

    public void ToggleTryAlternativeWeapons(bool bEnabled)
    {
        m_TryOtherWeaponsPanel.SetActive(bEnabled);
    }

    public void ToggleWeaponOverheating(bool bEnabled)
    {
        m_WeaponOverHeatingPanel.SetActive(bEnabled);
    }

    /// <summary>
    /// Compares the current game camera's name with the literal "CinematicCamera", so a renamed
    /// camera no longer counts; an active CutsceneSequencer also counts.
    /// </summary>
    public bool IsCinematicViewActive()
    { 
        return Game.GetInstance().GetCameraManager().GetCurrentGameCamera().m_CameraName == "CinematicCamera" ||
            CutsceneSequencer.IsActive;
    }

    /// <summary>
    /// The "n0" format gives no decimals and "n2" gives two, both with group separators that depend
    /// on the current culture. For example, 1234.5 becomes "1,235" in an English culture.
    /// </summary>
    public void SetMeleeDebugInfo(float playerDmg, float enemyDmg, float diff)
    {
        m_MeleeDebugPlayerDmg.text = playerDmg.ToString("n0");
        m_MeleeDebugEnemyDmg.text = enemyDmg.ToString("n0");
        m_MeleeDebugDifficulty.text = diff.ToString("n2");
    }

    public void SetMeleeCameraDebugInfo(string camInfo)
    {
        m_MeleeDebugCam.text = camInfo;
    }

    public void ToggleAbilityToBlockWithShield(bool bEnabled)
    {
        m_AllowedToBlockShield = bEnabled;
    }

    /// <summary>
    /// Ignored during the prologue, which matches LateInit hiding the shield charges there.
    /// </summary>
    public void ToggleShieldAmmoHint(bool bEnabled)
    {
        if (false == GameData.GetInstance().IsPrologueActive())
        {
            m_ShieldAmmoHint.SetActive(bEnabled);
        }
    }

    public void DespawnAllCrosshairs()
    {
        DespawnPoolableChildren(m_CrosshairParent);
    }

    /// <summary>
    /// Only shows while the level given by CutsceneAndMeleeWeaponLockoutInfoLevelCap is still
    /// locked. It sets the panel and its first child to full alpha and restarts the shared 3-second
    /// timer that Update fades and hides. Triggering either lockout message also extends the other
    /// one if it is showing.
    /// </summary>
    public void TriggerMeleeWeaponsDisabledText()
    {
        bool unused = false;
        if (GameDataUnlocking.GetLevelUnlocked(CoreValues.Get().Tutorials.CutsceneAndMeleeWeaponLockoutInfoLevelCap, ref unused) == false)
        {
            m_meleeWeaponsDisabled.SetActive(true);
            m_meleeWeaponsDisabled.GetComponent<CanvasRenderer>().SetAlpha(1.0f);
            m_meleeWeaponsDisabled.transform.GetChild(0).GetComponent<CanvasRenderer>().SetAlpha(1.0f);
            m_weaponDisabledInfoTimer = 3.0f;
        }
    }

    public void TriggerCutsceneWeaponsDisabledText()
    {
        bool unused = false;
        if (GameDataUnlocking.GetLevelUnlocked(CoreValues.Get().Tutorials.CutsceneAndMeleeWeaponLockoutInfoLevelCap, ref unused) == false)
        {
            m_cutsceneWeaponsDisabled.SetActive(true);
            m_cutsceneWeaponsDisabled.GetComponent<CanvasRenderer>().SetAlpha(1.0f);
            m_cutsceneWeaponsDisabled.transform.GetChild(0).GetComponent<CanvasRenderer>().SetAlpha(1.0f);
            m_weaponDisabledInfoTimer = 3.0f;
        }
    }

    /// <summary>
    /// Returns child 0 of the shared indicator parent. That parent also holds floating text, combat
    /// text and locked-target markers, so the result is null when child 0 has no
    /// HUDThreatIndicator.
    /// </summary>
    public HUDThreatIndicator GetFirstThreatIndicator()
    {
        int nNumTH = m_ThreatIndicatorParent.transform.childCount;

        if (nNumTH > 0)
        {
            return m_ThreatIndicatorParent.transform.GetChild(0).GetComponent<HUDThreatIndicator>();
        }

        return null;
    }

    public HUDFuryMeter GetPlayerFuryMeter()
    {
        return m_playerFuryMeter;
    }
    public HUDFuryMeter GetOpponentFuryMeter()
    {
        return m_opponentFuryMeter;
    }

    /// <summary>
    /// The warning's colour is set right away instead of waiting for Update, which only refreshes
    /// the colour in multiplayer while the warning is visible.
    /// </summary>
    public void StartMeleeWarningHUDAnim(Transform transformToHighlight, Transform opponentRootTransform, Vector3 endPos)
    {
        m_multiplayerMeleeWarning.ShowAndAnimate(transformToHighlight, opponentRootTransform, endPos);
        UpdateMeleeWarningColor();
    }

    public void StopMeleeWarningHUDAnim()
    {
        m_multiplayerMeleeWarning.EndAndHide();
    }

    public bool IsMultiplayerMeleeWarningVisible()
    {
        return m_multiplayerMeleeWarning.IsVisible();
    }
    private void UpdateMeleeWarningColor()
    {
        // The opponent's fury percentage is passed first and the player's second; UpdateColor's
        // parameters must keep this order.
        m_multiplayerMeleeWarning.UpdateColor(m_opponentFuryMeter.GetFuryPercentage(), m_playerFuryMeter.GetFuryPercentage());
    }

    private void ShowMultiplayerVictoryBanners()
    {
        // The opponent's knight name is upper-cased and passed to GameText.Get as an argument for
        // the localized victory string; the defeat method does the same with the defeat string.
        string wonAgainstOpponentName = GameData.GetInstance().GetMultiplayerData().GetCurrentOpponent().KnightName.ToUpper();
        string subText = GameText.Get("STR_MULTIPLAYER_RESULT_VICTORY_LONG", false, wonAgainstOpponentName);

        m_multiplayerWinBannersRoot.SetActive(true);
        m_multiplayerLossBannersRoot.SetActive(false);
        m_multiplayerWinSubText.text = subText;
    }

    private void ShowMultiplayerDefeatBanners()
    {
        string lostAgainstOpponentName = GameData.GetInstance().GetMultiplayerData().GetCurrentOpponent().KnightName.ToUpper();
        string subText = GameText.Get("STR_MULTIPLAYER_RESULT_DEFEAT_LONG", false, lostAgainstOpponentName);

        m_multiplayerWinBannersRoot.SetActive(false);
        m_multiplayerLossBannersRoot.SetActive(true);
        m_multiplayerLossSubText.text = subText;
    }

    private void HideMultiplayerBanners()
    {
        m_multiplayerWinBannersRoot.SetActive(false);
        m_multiplayerLossBannersRoot.SetActive(false);
        m_multiplayerBannersShown = false;
    }

    /// <summary>
    /// The values are cast to int to index m_CrosshairTemplates, so adding or reordering values
    /// requires the same change in that array.
    /// </summary>
    public enum ECrosshairType
    {
        MachineGun,
        BattleCannon,
        LockOn,
        GatlingCannon
    }
}
