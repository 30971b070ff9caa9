/*
 * Runs one front-end screen in one of two modes, chosen by the static mode set before entry:
 * supply runs, with a timed free salvage, a video-ad salvage or a paid salvage whose price rises,
 * and valour crates bought with hard currency or valour medals. On entry it rebuilds the reward
 * rows from the player's saved collection state and sets buttons, texts and the timer. A claim or
 * purchase awards the reward through GiveReward, then ScanForSalvage locks the UI and starts a
 * sequence. In supply mode that is a scanner that Update polls before revealing a random dropsite.
 * In valour mode it is a crate animation whose finished callback, or a tap, opens the salvage
 * screen. Static flags for the mode, for whether the screen was seen and for a running sequence
 * live beyond the instance and are read through static accessors.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;


public class UIScreen_SupplyRun : UIFrontEndScreen
{
    /// <summary>
    /// The left panel will be resized in code. These values are used to control the resize.
    /// </summary>
    [Header("The left panel will be resized in code.")]
    [SerializeField]
    private float m_mainPanelWidth_Supply = 0.45f;

    [Header("(panel is narrower for Valor Chests:)")]
    [SerializeField]
    private float m_mainPanelWidth_Valor = 0.38f;

    [SerializeField]
    private UINavButton m_backButton;

    [SerializeField]
    private UINavButton m_freeButton;

    [SerializeField]
    private UINavButton m_videoAdButton;

    [SerializeField]
    private UINavButton m_buyButton;

    /// <summary>
    /// Shows the time left until the next reset. Update refreshes it every frame unless a free
    /// supply salvage is waiting.
    /// </summary>
    [SerializeField]
    private UINavButtonTimer m_timer;

    [SerializeField]
    GameObject m_rewardsPanel;

    [SerializeField]
    private DrateLinMeshPro m_noRewardsText;

    [SerializeField]
    private DrateLinMeshPro m_costText;

    [SerializeField]
    GameObject m_subtitlePanel;

    [SerializeField]
    UISupplyRunReward m_rewardTemplate;

    [SerializeField]
    GameObject m_map;

    [SerializeField]
    ScrollRect m_rewardsScrollRect;

    [SerializeField]
    GameObject m_devButton;

    /// <summary>
    /// Enter turns these on only outside valour mode, and m_valourCratesEnabledObjects only inside
    /// it, so the two sets are never shown together.
    /// </summary>
    [SerializeField]
    GameObject[] m_supplyRunEnabledObjects;

    [SerializeField]
    GameObject[] m_valourCratesEnabledObjects;

    /// <summary>
    /// Label i and button i pair with cost index i: 0 is the bundle for hard currency, 1 a single
    /// crate for medals, 2 the bundle for medals.
    /// </summary>
    [SerializeField]
    DrateLinMeshPro[] m_valourCratePurchaseBtnsText;

    [SerializeField]
    UINavButton[] m_valourCratePurchaseBtns;

    [SerializeField]
    UINavButton m_valorInterventionBtn;

    [SerializeField]
    PTCollectableCounter m_tokensCounter;

    /// <summary>
    /// Hard-currency price of the next paid salvage, read from SupplyRunCosts at m_spinIndex.
    /// </summary>
    private int m_spinCost;
    /// <summary>
    /// Index into SupplyRunCosts. It is loaded from player data in Enter, advanced after each paid
    /// salvage but never past the last entry, and saved in PurchaseSuccessful.
    /// </summary>
    private int m_spinIndex;
    /// <summary>
    /// Price charged by the latest valour purchase, also reported to analytics. The buy methods
    /// overwrite it from the server cost list.
    /// </summary>
    private int m_valourCost = 10;
    private ECurrencyType m_currencyType = ECurrencyType.Hard;
    /// <summary>
    /// How many times PurchaseSuccessful calls GiveReward: 1 for a salvage, or the requested crate
    /// count for valour purchases.
    /// </summary>
    private int m_amountOfCratesToAward = 1;

    /// <summary>
    /// Set on every Enter and never cleared here, so HasBeenSeen stays true for the rest of the
    /// session once the screen has opened.
    /// </summary>
    private static bool s_seen = false;
	/// <summary>
	/// Set when ScanForSalvage starts a sequence and cleared on Enter. While it is set in valour
	/// mode, Update lets a mouse press skip the crate animation.
	/// </summary>
	private static bool s_runningSequence = false;

    /// <summary>
    /// Pool of cloned reward rows. GenerateRewardListEntries only grows it, and Enter destroys and
    /// empties it on each visit.
    /// </summary>
    private UISupplyRunReward[] m_uiRewardEntries = new UISupplyRunReward[0];

    /// <summary>
    /// True from the start of a supply scan until Update sees the scanner finish, so the dropsite
    /// reveal runs once per scan.
    /// </summary>
    bool m_scanning = false;
    /// <summary>
    /// Set when a video ad grants its reward, so OnVideoAdClosed can start the scan after the ad is
    /// gone. SupplyRunAnalytics also uses it to label the transaction.
    /// </summary>
    bool m_adReceivedReward = false;
    GameObject m_activeDropsite;
    /// <summary>
    /// The looping scan sound started in ScanForSalvage and stopped in SendSalvageTeamCoroutine.
    /// </summary>
    AudioSource m_audioSrc;
    /// <summary>
    /// Static, so callers can pick the mode through SetMode before the screen exists or enters.
    /// BeginEnter, Enter and every reward path branch on it.
    /// </summary>
    private static SingleCrateScreen m_screenMode;

    RectTransform m_mainPanelRectT;

    /// <summary>
    /// 6 is current solution. The long term solution would be a way to dynamically change the crate bundle size with remote config. Currently valor crate bundle size is being hard-coded on the server.
    /// </summary>
    private int m_MAGICNUMBER_valorCrateBundleSize = 6;

    /// <summary>
    /// Number of real (non-token) valour reward rows. Indices below it are items, and the index
    /// equal to it is the token row when a campaign is active.
    /// </summary>
    private int m_numOf_Real_ValorRewardEntries = 0;
    /// <summary>
    /// True when a collectable campaign is active and introduced. It adds one extra token row and
    /// one extra count in GiveReward_Valour.
    /// </summary>
    bool m_collectableTokenRewardActive = false;

    /// <summary>
    /// Only the first instance to run Awake is stored, so later instances never replace it.
    /// </summary>
    static UIScreen_SupplyRun s_instance;


    /// <summary>
    /// Returns null until some instance has run Awake.
    /// </summary>
    public static UIScreen_SupplyRun GetInstance()
    {
        return s_instance;
    }

    private void Awake()
    {
        if(s_instance == null)
        {
            s_instance = this;
        }

        m_uiRewardEntries = new UISupplyRunReward[0];
        // The template stays hidden so that only its clones appear in the list.
        m_rewardTemplate.gameObject.SetActive( false );

        m_mainPanelRectT = m_rewardsPanel.GetComponent<RectTransform>();
    }

    /// <summary>
    /// Picks the camera and panel width for the current mode. In valour mode it also sets the
    /// knight and sends the back screen to EventDetails, and only after that does it call the base
    /// entry.
    /// </summary>
    public override void BeginEnter()
    {
        m_mainPanelRectT = m_rewardsPanel.GetComponent<RectTransform>();

        if ( SingleCrateScreen.SupplyRun == m_screenMode )
        {
            OverrideSceneCamera( "SupplyRun" );
            // Only the horizontal anchor changes, and the vertical anchorMax is kept.
            m_mainPanelRectT.anchorMax = new Vector2( m_mainPanelWidth_Supply, m_mainPanelRectT.anchorMax.y );
        }
        else if ( SingleCrateScreen.ValourCrates == m_screenMode )
        {
            OverrideSceneCamera( "ValourCrate" );
            m_mainPanelRectT.anchorMax = new Vector2( m_mainPanelWidth_Valor, m_mainPanelRectT.anchorMax.y );
        }

        if ( SingleCrateScreen.ValourCrates == m_screenMode )
        {
            FrontEnd.GetInstance().SetupKnight( FEKnightLocation.Multiplayer, null, true );

            // Set the back screen to return to the
            // page with the Event details
            PTUIScreenManager.GetInstance().SetBackScreen(this, "EventDetails");
        }

        base.BeginEnter();
    }

    public override void Enter()
    {
        m_devButton.SetActive( false );


        SupplyRun supplyRun = FrontEnd.GetInstance().GetSupplyRun();
        bool isValorTutorialActive = WargearTutorialsChecker.IsValorChestTutorialActive;

        // Clearing the flag here keeps a sequence left from an earlier visit from enabling the
        // tap-to-skip path in Update.
        s_seen = true;
        s_runningSequence = false;

        // The reset runs before the rows are rebuilt below, so the new rows read the freshly reset
        // collection data.
        if ( SupplyRun.CanReset( m_screenMode ) )
        {
            Reset(m_screenMode);
        }
        
        m_tokensCounter.SetActive( false );

        // Destroy current rewards entries.
        for ( int i = 0; i < m_uiRewardEntries.Length; i++ )
        {
            if( m_uiRewardEntries[i] != null &&
                m_uiRewardEntries[i].gameObject != null )
            {
                Destroy( m_uiRewardEntries[i].gameObject );
            }
        }
        m_uiRewardEntries = new UISupplyRunReward[0];

        bool mode_ValourCrates = (SingleCrateScreen.ValourCrates == m_screenMode);

        foreach (var obj in m_supplyRunEnabledObjects)
        {
            obj.SetActive(!mode_ValourCrates);
        }

        foreach (var obj in m_valourCratesEnabledObjects)
        {
            obj.SetActive(mode_ValourCrates);
        }

        if( !mode_ValourCrates )
        {
            // While a free salvage waits, only the free button is usable, the currency bar buttons
            // are off and the cost text carries no price.
            if ( SupplyRun.IsFreeSalvageAvailable() )
            {
                SetUpFreeSalvage( true );

                UICurrencyBar.GetInstance().SetButtonsEnabled( false );
                m_costText.text = string.Format( GameText.Get( "STR_SUPPLY_RUN_BUY_SALVAGE" ), "" );
            }
            else
            {
                SetUpFreeSalvage( false );

                UICurrencyBar.GetInstance().SetButtonsEnabled( true );

                // For example, with costs [a, b, c] and a saved index of 1, the button offers
                // salvage for b.
                m_spinIndex = GameData.GetInstance().GetPlayerData().GetSalvageSpinCostIndex();
                m_spinCost = CoreValues.Get().SupplyRunCosts[m_spinIndex];
                m_costText.text = string.Format( GameText.Get( "STR_SUPPLY_RUN_BUY_SALVAGE" ), GameText.GetCurrencyString( ECurrencyType.Hard, m_spinCost ) );

            }
        }

        // The video-ad button replaces the free button only when all four hold: the ad offer is
        // available, no timed free salvage waits, some reward is left and a video is loaded.
        if ( GameData.GetInstance().GetAdvertisingData().IsFreeSalvageAvailable() &&
             !SupplyRun.IsFreeSalvageAvailable() &&
             !SupplyRun.IsCollectedAllRewards( m_screenMode ) &&
             PTAdvertisingRewardedVideo.IsVideoAdvertAvailable() )
        {
            m_freeButton.gameObject.SetActive( false );
            m_videoAdButton.gameObject.SetActive( true );        
        }
        else
        {
            m_freeButton.gameObject.SetActive( true );
            m_videoAdButton.gameObject.SetActive( false );
        }

        // When everything has been collected, purchasing is blocked and the timer is shown until
        // the reset.
        if ( SupplyRun.IsCollectedAllRewards(m_screenMode) )
        {
            m_noRewardsText.gameObject.SetActive( true );
            m_buyButton.SetInteractable( false );
            m_freeButton.SetInteractable( false );
            m_subtitlePanel.SetActive( false );
            m_timer.gameObject.SetActive( true );

            //set buy salvage text
            m_costText.text = string.Format( GameText.Get( "STR_SUPPLY_RUN_BUY_SALVAGE" ), "" );
        }
        else
        {
            m_noRewardsText.gameObject.SetActive( false );
            m_subtitlePanel.SetActive( true );
        }


        if( mode_ValourCrates ) // Valor!
        {
            int numRewardsAvailable;
            // numRewardsAvailable comes back as the sum of the remaining pool across all rows,
            // tokens included, and it decides which purchase buttons are enabled.
            SetUpRewards_Valour(out numRewardsAvailable);

            SetupAvailablitityOfValourCratePurchaseButtons(numRewardsAvailable);
            SetupPurchaseButtonsTextValourCrates();
                       
            FrontEnd.GetInstance().ToggleValourChestRoot(true /*going to use this screen*/);

            // During the valour tutorial the intervention button is highlighted and the back
            // button is locked.
            m_valorInterventionBtn.SetHighlighted(isValorTutorialActive);
            m_backButton.SetInteractable(!isValorTutorialActive);

            if ( !isValorTutorialActive )
            {
                GameDataMultiplayer multiData = GameData.GetInstance().GetMultiplayerData();
                PTCollectableCampaign campaignData = GameData.GetInstance().GetMultiplayerData().CurrentCollectableCampaign;

                // The token counter shows only for an active, introduced campaign. Otherwise a
                // completed but unrewarded campaign opens its dialog right away.
                if ( multiData.HasActiveCollectableCampaign && campaignData.Introduced )
                {
                    m_tokensCounter.Setup( campaignData.Reference, GameDataMultiplayer.ShowMultiplayerCollectionCampaignDialog );
                    m_tokensCounter.SetActive( true );
                }
                else if ( campaignData != null && campaignData.IsComplete && !campaignData.Rewarded )
                {
                    GameDataMultiplayer.ShowMultiplayerCollectionCampaignDialog( campaignData.Reference );
                }
            }

            // If the user enters this screen from the shop pack details screen
            // we want them to be sent back to eventDetail and not home.
            // So reset the backscreen on entry
            if (PTUIScreenManager.GetInstance().GetPreviousScreenName().Equals("ShopPackDetails"))
            {
                PTUIScreenManager.GetInstance().SetBackScreen("SupplyRun", "EventDetails");
                PTUIScreenManager.GetInstance().SetBackScreen("EventDetails", "Home");
            }
        }
        else // Regular Crate
        {
            SetUpRewards_RegularSupplyDrops();
        }

        // Dropsites and every map locator are hidden so that a new scan starts from a blank map,
        // and DisplayDropsite later shows exactly one pair.
        supplyRun.HideDropsites();

        GameObject[] locators = m_map.GetComponent<UISupplyRunLocatorManager>().GetLocators();
        for ( int i = 0; i < locators.Length; i++ )
        {
            locators[i].SetActive( false );
        }
        
        m_rewardsPanel.SetActive( true );
        m_adReceivedReward = false;

        // The soft notification request is made only in supply mode and only while no free salvage
        // is waiting.
        if ( !SupplyRun.IsFreeSalvageAvailable() && !mode_ValourCrates )
        {
            GameData.GetInstance().GetNotifications().DoSoftNotificationRequest( GameDataNotifications.SoftNotificationMessage.SupplyRun, "SupplyRun_Notification" );
        }

        // A value of 1 scrolls the reward list back to its top.
        m_rewardsScrollRect.verticalNormalizedPosition = 1f;
    }

    /// <summary>
    /// Needs to be called before the screen enters, because BeginEnter and Enter read the mode
    /// immediately.
    /// </summary>
    public static void SetMode(SingleCrateScreen value)
    {
        m_screenMode = value;
    }

    public static SingleCrateScreen GetCurrentMode()
    {
        return m_screenMode;
    }

    /// <summary>
    /// Refreshes collectable tokens for the mode that was shown, hides the supply run scene object,
    /// turns the currency bar buttons back on and hides the valour chest root.
    /// </summary>
    public override void Exit()
    {
        m_activeDropsite = null;

        SupplyRun supplyRun = FrontEnd.GetInstance().GetSupplyRun();

        if ( m_screenMode == SingleCrateScreen.ValourCrates )
        {
            GameData.GetInstance().GetMultiplayerData().RefreshCollectableTokens();
        }
        else if ( m_screenMode == SingleCrateScreen.SupplyRun )
        {
            GameData.GetInstance().GetSimpleCollectionsData().RefreshCollectableTokens();
        }

        supplyRun.gameObject.SetActive( false );
        UICurrencyBar.GetInstance().SetButtonsEnabled( true );


        FrontEnd.GetInstance().ToggleValourChestRoot(false);
    }

    void Update()
    {
        // This block runs every frame in valour mode. In supply mode it runs only while no free
        // salvage is waiting, that is, while the timer counts down.
        if ( !SupplyRun.IsFreeSalvageAvailable() || m_screenMode != SingleCrateScreen.SupplyRun )
        {
            // If valour data becomes unavailable the screen goes back, and the return skips the
            // rest of this frame.
            if(m_screenMode == SingleCrateScreen.ValourCrates && !GameData.GetInstance().GetMultiplayerData().IsValourCrateDataAvailable() )
            {
                UIActions.GetInstance().GoToPreviousScreen();
                return;
            }

            TimeSpan timeLeft = SupplyRun.GetLeftTime();
            m_timer.SetState( true, timeLeft, true );

            // When the countdown reads exactly zero seconds and a reset is allowed, the rewards
            // are reset and the free salvage is offered again.
            if ( 0 == timeLeft.TotalSeconds && SupplyRun.CanReset( m_screenMode ) )
            {
                Reset(m_screenMode);
                SetUpFreeSalvage( true );
            }

            if ( SupplyRun.IsCollectedAllRewards( m_screenMode ) )
            {
                if( m_screenMode == SingleCrateScreen.SupplyRun )
                {
                    m_noRewardsText.text = string.Format( GameText.Get( "STR_SUPPLY_RUN_ALL_REWARDS_COLLECTED" ), GameText.GetHoursMinsSecs( timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds ) );
                }
                else if( m_screenMode == SingleCrateScreen.ValourCrates )
                {
                    m_noRewardsText.text = GameText.Get( "STR_NO_VALOUR_CRATES_LEFT" );
                }
            }
        }

        // Polls the scanner each frame. When it finishes, the scanner is hidden, a dropsite is
        // revealed and the drop coroutine starts, and clearing m_scanning keeps this from
        // happening again.
        if ( m_scanning )
        {
            SupplyRunScaner scaner = FrontEnd.GetInstance().GetSupplyRun().GetScaner();
            if ( scaner.IsFinishedScanning() )
            {
                scaner.gameObject.SetActive( false );
                DisplayDropsite();
                StartCoroutine( SendSalvageTeamCoroutine( m_activeDropsite ) );

                m_scanning = false;
            }
        }

        if ( s_runningSequence )
        {
            if( m_screenMode == SingleCrateScreen.ValourCrates )
            {
                // A press of button 0 during a valour sequence calls the animation-done handler at
                // once, which opens the salvage screen without waiting for the animation.
                if( PTMouse.GetButtonDown( 0 ) )
                {
                    OnValourCrateBringingAnimDone( 0 /*which crate does not matter when user skips anim*/ );

                    // Clear the animation's finished callback to avoid unwanted events (like animations raising events back)
                    Animator animation = FrontEnd.GetInstance().GetValourCrateBringingAnim();
                    if ( null != animation )
                    {
                        PTAnimationFinishedEvent valorAnimFinisher = animation.gameObject.GetComponent<PTAnimationFinishedEvent>();
                        valorAnimFinisher.SetFinishedCallback( null );
                    }
                }
            }
        }
    }

    /// <summary>
    /// This gets called when you press the Free Salvage button or when the next supply
    /// run timer ticks down to 0.
    /// </summary>
    public void SendFreeSalvageTeam()
    {
        // On the player's first-ever use, GiveReward takes the configured free reward index
        // instead of a random one. The reward is given while the free check above still holds,
        // then the scan starts, the next free time is set, the ad offer flag is turned back on and
        // a save is requested.
        if ( SupplyRun.IsFreeSalvageAvailable() )
        {
            bool isInitialReward = true; // First time free.
            GameData data = GameData.GetInstance();
            GameDataPlayer player = data.GetPlayerData();
            if ( player.HasUsedSupplyRunBefore() )
            {
                isInitialReward = false;
            }
            
            GiveReward( isInitialReward );
            ScanForSalvage();

            SupplyRun supplyRun = FrontEnd.GetInstance().GetSupplyRun();
            supplyRun.SetNextFreeSalvage();
            // Turns the advertising data's free-salvage flag back on, and Enter needs that flag
            // before it shows the video-ad button.
            data.GetAdvertisingData().SetFreeSalvageAvailable( true );
            data.RequestSaveGame();
        }
    }
	
    /// <summary>
    /// Goes straight to WatchAdForFreeSalvage without any dialog of its own.
    /// </summary>
    public void DisplayAdvertDialog()
    {
        WatchAdForFreeSalvage();
    }

    /// <summary>
    /// Records the ad start, then shows the video. The reward and close callbacks handle the
    /// outcome separately.
    /// </summary>
    public void WatchAdForFreeSalvage()
    {
        Analytics.GetCastedInstance().RecordEvent_AdVideoStarted( "SupplyRun_FreeSalvage", "" );
        PTAdvertisingRewardedVideo.DisplayVideoAdvert( OnVideoAdFinished, OnVideoAdClosed, null );
    }

    /// <summary>
    /// The reward is given only when the ad allows it, and then the ad offer is used up. The scan
    /// waits for OnVideoAdClosed through m_adReceivedReward.
    /// </summary>
    private void OnVideoAdFinished( bool isAllowReward )
    {
        if ( isAllowReward )
        {
            m_adReceivedReward = true;
            GiveReward(false);
            GameData.GetInstance().GetAdvertisingData().SetFreeSalvageAvailable( false );
        }

        Analytics.GetCastedInstance().RecordEvent_AdVideoFinished( "SupplyRun_FreeSalvage", isAllowReward, "" );
    }

    /// <summary>
    /// Starts the scan only after the ad has closed, and only if it granted a reward. If no finish
    /// was tracked, an unfinished ad event is recorded here.
    /// </summary>
    private void OnVideoAdClosed()
    {
        if ( m_adReceivedReward )
        {
            ScanForSalvage();
            m_adReceivedReward = false;
        }

        if ( !Analytics.GetCastedInstance().GetStatsTracker().IsVideoAdvertFinished() )
        {
            Analytics.GetCastedInstance().RecordEvent_AdVideoFinished( "SupplyRun_FreeSalvage", false, "" );
        }
    }

    /// <summary>
    /// A paid salvage always awards a single crate at the current m_spinCost in hard currency, and
    /// PurchaseSuccessful runs when the purchase flow completes.
    /// </summary>
    public void BuyAdditionalSalvage()
    {
		m_amountOfCratesToAward = 1;
        UIActions.GetInstance().SpendCurrency("STR_SUPPLY_RUN_BUY_SALVAGE", true,
                        ECurrencyType.Hard, m_spinCost,
                        new UIPurchaseHelper.PurchaseFlowCompletedFunc(PurchaseSuccessful));
    }    

    /// <summary>
    /// Only a count of 1, which uses cost index 1, or the bundle size, which uses index 2, is
    /// accepted. Any other count, or missing valour data, returns without starting a purchase.
    /// </summary>
    public void BuyValourCrateWithValourMedals(int amountOfCrates)
    {
        m_currencyType = ECurrencyType.ValourMedal;           

        /* (ValourCratesPurchaseCosts)
        Server sends down the costs as an array, so clients have no dependency that may be wrong at runtime.
        Index 0 is the gold cost of the bundle, index 1 the valor cost of a single crate, index 2 the valor cost of the bundle.
        */

        List<int> m_valorMedalCosts = null;

        GameDataMultiplayer multiplayerData = GameData.GetInstance().GetMultiplayerData();
        if (multiplayerData != null && multiplayerData.IsValourCrateDataAvailable() == true)
            m_valorMedalCosts = multiplayerData.GetValourMedalCosts();            

        if (m_valorMedalCosts != null)
        {
            if (amountOfCrates == 1)
            {
                m_valourCost = m_valorMedalCosts[1]; 
            }
            else if (amountOfCrates == m_MAGICNUMBER_valorCrateBundleSize)
            {
                m_valourCost = m_valorMedalCosts[2]; 
            }
            else
            {
                return;
            }
        }
        else
        {
            return;
        }

        m_amountOfCratesToAward = amountOfCrates;

        string costString = GetPurchaseString(amountOfCrates);

        UIActions.GetInstance().SpendCurrency( costString,
            false, m_currencyType, m_valourCost,
            new UIPurchaseHelper.PurchaseFlowCompletedFunc( PurchaseSuccessful ) );       
    }

    /// <summary>
    /// Counts above 1 use the plural text key. Both keys are formatted with the count and the chest
    /// name.
    /// </summary>
    static private string GetPurchaseString(int amountOfCrates)
    {        
        if (amountOfCrates > 1 )
            return string.Format(GameText.Get("STR_BUY_X_VALOUR_CRATES"), amountOfCrates, GameText.Get("STR_VALOR_CHESTS"));
                               
        return string.Format(GameText.Get("STR_BUY_VALOUR_CRATE"), amountOfCrates, GameText.Get("STR_VALOR_CHEST"));
    }

    /// <summary>
    /// Gold buys only the full bundle at cost index 0. Any other count, or missing data, returns
    /// before the purchase flow starts.
    /// </summary>
    public void BuyValourCrateWithGold(int amountOfCrates)
    {
        m_currencyType = ECurrencyType.Hard;
        m_valourCost = 10; // set to a default in the event that the prices are not in remote config                        


        /* (ValourCratesPurchaseCosts)
        Server sends down the costs as an array, so clients have no dependency that may be wrong at runtime.
        Index 0 is the gold cost of the bundle, index 1 the valor cost of a single crate, index 2 the valor cost of the bundle.
        */

        List<int> m_valorMedalCosts = null;
     
        GameDataMultiplayer multiplayerData = GameData.GetInstance().GetMultiplayerData();
        if (multiplayerData != null && multiplayerData.IsValourCrateDataAvailable() == true)
            m_valorMedalCosts = multiplayerData.GetValourMedalCosts();

        if (m_valorMedalCosts != null)
        {
            if (amountOfCrates == m_MAGICNUMBER_valorCrateBundleSize)
            {
                m_valourCost = m_valorMedalCosts[0];
            }
            else
            {
                return;
            }
        }
        else
        {
            return;
        }

        
        m_amountOfCratesToAward = amountOfCrates;

        string costString = GetPurchaseString(amountOfCrates);

        UIActions.GetInstance().SpendCurrency(  costString, 
            false, m_currencyType, m_valourCost,
            new UIPurchaseHelper.PurchaseFlowCompletedFunc(PurchaseSuccessful) );        
    }

    /// <summary>
    /// Calls GiveReward once per crate to award. Each call updates the collection state, so later
    /// draws in the same purchase see the earlier ones.
    /// </summary>
    public void PurchaseSuccessful()
    {

        // Award as many crates as needed.
        RewardInstance[] rewardInstances = new RewardInstance[ m_amountOfCratesToAward ];
        for( int i = 0; i < m_amountOfCratesToAward; ++i )
        {
            rewardInstances[i] = GiveReward();
        }
        
        if ( SingleCrateScreen.ValourCrates == m_screenMode )
        {
            // Valour analytics are recorded here for the whole purchase, while supply analytics
            // are recorded per reward inside GiveReward_RegularSupplyDrop.
            SupplyRunAnalytics( rewardInstances, m_currencyType, SingleCrateScreen.ValourCrates, 0, m_valourCost, m_amountOfCratesToAward );
        }
        else if( SingleCrateScreen.SupplyRun == m_screenMode )
        {
            // The price index moves up by one but stops at the last cost. For example, with 3
            // costs, index 2 stays 2 and every later salvage costs the same.
            if ( m_spinIndex < CoreValues.Get().SupplyRunCosts.Count - 1 )
            {
                m_spinIndex += 1;
            }

            m_spinCost = CoreValues.Get().SupplyRunCosts[m_spinIndex];
            m_costText.text = string.Format( GameText.Get( "STR_SUPPLY_RUN_BUY_SALVAGE" ), GameText.GetCurrencyString( ECurrencyType.Hard, m_spinCost ) );

        }

        ScanForSalvage();

        GameData data = GameData.GetInstance();
        GameDataPlayer player = data.GetPlayerData();
        // The index is saved in both modes. In valour mode it is saved unchanged.
        player.SetSalvageSpinCostIndex( m_spinIndex );
        data.RequestSaveGame();
    }

    /// <summary>
    /// Locks the back, purchase and currency bar buttons and hides the rewards panel. It then
    /// starts the supply scanner with its looping sound, or the valour crate animation, and marks
    /// the sequence as running.
    /// </summary>
    private void ScanForSalvage()
    {
        m_videoAdButton.gameObject.SetActive( false );
        m_freeButton.gameObject.SetActive( true );

        SupplyRun supplyRun = FrontEnd.GetInstance().GetSupplyRun();
        m_backButton.SetInteractable( false );

        if ( SingleCrateScreen.SupplyRun == m_screenMode )
        {
            m_buyButton.SetInteractable( false );
            m_freeButton.SetInteractable( false );
        }
        else if ( SingleCrateScreen.ValourCrates == m_screenMode )
        {
            foreach ( var btn in m_valourCratePurchaseBtns )
            {
                btn.SetInteractable( false );
            }
        }
        
        
        m_rewardsPanel.SetActive( false );
        m_costText.text = string.Format( GameText.Get( "STR_SUPPLY_RUN_BUY_SALVAGE" ), "" );

        if ( SingleCrateScreen.SupplyRun == m_screenMode )
        {
            supplyRun.StartScanning();
            m_audioSrc = PTAudio.GetInstance().Play( "FrontEnd_SalvageScan", Vector3.zero, 1.0f, true, transform, true );
            m_scanning = true;
        }
        else if( SingleCrateScreen.ValourCrates == m_screenMode )
        {
            // The valour labels show the purchasing text until OnValourCrateBringingAnimDone
            // rebuilds them.
            SwapValourPurchaseTextsWithInProgress();

            StartValourCrateBringingAnim();
        }


        s_runningSequence = true;
        UICurrencyBar.GetInstance().SetButtonsEnabled( false );                
    }


    /// <summary>
    /// Finds the drop pod under the chosen dropsite, stops the looping scan sound and plays the
    /// drop sounds at the pod. After 2.6 seconds it opens the salvage screen.
    /// </summary>
    IEnumerator SendSalvageTeamCoroutine(GameObject dropsite)
    {
        Transform dropPodTransform = dropsite.transform.Find("Launch_POD/DA_Droppod_Decorative");

        if ( m_audioSrc != null )
        {
            PTAudio.GetInstance().StopLoopingSound( m_audioSrc );
        }

        PTAudio.GetInstance().Play( "FrontEnd_SalvageDrop", Vector3.zero, 1.0f, false, dropPodTransform, true );
        PTAudio.GetInstance().Play("FrontEnd_SalvageWhoosh", Vector3.zero, 1.0f, false, dropPodTransform, true);

        yield return new WaitForSeconds(2.6f);

        UIScreen_OpenSalvage.GetInstance().EnterSalvageScreen( null, null, "SupplyRun" );

    }

    /// <summary>
    /// Shows the supply run scene, hides all dropsites and then activates one picked at random,
    /// since the integer Random.Range excludes its maximum (4 dropsites give 0 to 3).
    /// </summary>
    private void DisplayDropsite()
    {
        SupplyRun supplyRun = FrontEnd.GetInstance().GetSupplyRun();

        GameObject[] dropsites      = supplyRun.GetDropsites();
        GameObject[] locators       = m_map.GetComponent<UISupplyRunLocatorManager>().GetLocators();

        supplyRun.gameObject.SetActive( true );

        for ( var i = 0; i < dropsites.Length; ++i )
        {
            dropsites[i].SetActive( false );
        }

        int randomIndex = UnityEngine.Random.Range( 0, dropsites.Length );
        m_activeDropsite = dropsites[randomIndex];
        m_activeDropsite.SetActive( true );

        for ( var i = 0; i < locators.Length; ++i )
        {
            int locatorID = locators[i].GetComponent<UISupplyRunLocator>().GetID();
            // A locator belongs to the chosen dropsite when their IDs match. Only the first match
            // is shown, and the loop stops there.
            int dropsiteID = m_activeDropsite.GetComponent<SupplyRunDropsite>().GetID();

            if( locatorID == dropsiteID )
            {
                locators[i].SetActive( true );
                int locationNum = i + 1;
                // The title key ends in the locator's position plus one, so a match at i = 0 reads
                // the key ending in 1.
                locators[i].GetComponent<UISupplyRunLocator>().GetTitleText().text = GameText.Get( "STR_SUPPLY_RUN_DROPSITE" + locationNum );
                break;
            }
        }
    }


    /// <summary>
    /// Makes one row for each saved collected flag. Only uncollected rows are shown and filled.
    /// Indices 2 and 3 draw seeded rare rewards, with the seed rising by one per draw, and other
    /// indices pass -1.
    /// </summary>
    void SetUpRewards_RegularSupplyDrops()
    {
        GameData data = GameData.GetInstance();
        GameDataPlayer player = data.GetPlayerData();
        bool[] rewardsCollected = GameData.GetInstance().GetPlayerData().GetSupplyRunRewardCollected();

        int numRewards = rewardsCollected.Length;

        GenerateRewardListEntries( numRewards );

        SupplyRun supplyRun = FrontEnd.GetInstance().GetSupplyRun();

        int nextSeed = player.GetSupplyRunSeed();

        for ( int i = 0; i < m_uiRewardEntries.Length; ++i )
        {
            if ( i < numRewards && rewardsCollected[i] == false )
            {
                m_uiRewardEntries[i].gameObject.SetActive( true );

                RewardInstance rewardInstance = null;
                // Rare reward indices
                if ( i == 2 || i == 3 )
                {
                    rewardInstance = supplyRun.GetReward( i, nextSeed, m_screenMode );
                    nextSeed += 1;
                }

                // Regular reward indices
                else
                {
                    rewardInstance = supplyRun.GetReward( i, -1, m_screenMode );
                }

                m_uiRewardEntries[i].Setup( UISupplyRunReward.Mode.ShowRarity, rewardInstance );
            }
            else
            {
                m_uiRewardEntries[i].gameObject.SetActive( false );
            }
        }


        // The two rare rewards need to be sorted by rarity to guarentee one is showing lower 
        // probability. If the main content rarity is less than the bonus is not true 
        // This swaps them back.
        // Since index can change we can not use magic numbers for the rarest/bonus. So we are comparing between the 2 only.
        if ( rewardsCollected[2] == false && rewardsCollected[3] == false )
        {
            float firstRareRewardWeight = m_uiRewardEntries[2].RewardInstance.GetRewardDef().GetWeight();
            float secondRareReweardWeight = m_uiRewardEntries[3].RewardInstance.GetRewardDef().GetWeight();

            if ( secondRareReweardWeight > firstRareRewardWeight )
            {
                RewardInstance temp = m_uiRewardEntries[3].RewardInstance;
                m_uiRewardEntries[3].Setup( UISupplyRunReward.Mode.ShowRarity, m_uiRewardEntries[2].RewardInstance );
                m_uiRewardEntries[2].Setup( UISupplyRunReward.Mode.ShowRarity, temp );
            }
        }

        // The total weight comes from all rows. Each uncollected row then gets its chance from its
        // own weight against that total.
        float rewardsTotalWeight = supplyRun.GetRewardsTotalWeight_SupplyRun( m_uiRewardEntries );

        for ( int i = 0; i < rewardsCollected.Length; ++i )
        {
            // Fill info only for uncollected rewards
            if ( rewardsCollected[i] == false )
            {
                float rewardWeight = m_uiRewardEntries[i].RewardInstance.GetRewardDef().GetWeight();
                float chanceOfReward = supplyRun.GetChanceOfGettingItem( rewardWeight, rewardsTotalWeight );

                m_uiRewardEntries[i].SetRewardChance( chanceOfReward );
            }
        }
    }

    /// <summary>
    /// Builds one row per real valour reward plus one token row when a campaign is active. The out
    /// parameter returns the total remaining pool, and it stays 0 if the saved counts don't match
    /// the reward count.
    /// </summary>
    void SetUpRewards_Valour(out int out_numRewardsAvailable)
    {
        out_numRewardsAvailable = 0;

        SupplyRun supplyRun = FrontEnd.GetInstance().GetSupplyRun();
        GameDataMultiplayer mutliData = GameData.GetInstance().GetMultiplayerData();

        int tokensRemaining = 0;
        if ( mutliData.HasActiveCollectableCampaign && mutliData.CurrentCollectableCampaign.Introduced )
        {
            m_collectableTokenRewardActive = true;
            tokensRemaining = mutliData.TokensRemainingThisSeason;
        }
        else
        {
            m_collectableTokenRewardActive = false;
        }

        // Fetch full amount of actual (non-token) rewards from campaign/seed.
        m_numOf_Real_ValorRewardEntries = SupplyRun.GetRewardEntryCount_Valor();
        // Fetch total amount of rewards including tokens.
        int numOfTotalRewards = m_numOf_Real_ValorRewardEntries;
        if( m_collectableTokenRewardActive )
        {
            numOfTotalRewards += 1;
        }

        int eventSeed = GetCurrentValorEventSeed();

        int[] rewardsCollected = GameData.GetInstance().GetPlayerData().GetValourChestsCollectCounts();
        // When the saved count array doesn't have one entry per real reward, the screen goes back
        // before any row is built.
        if ( rewardsCollected.Length != m_numOf_Real_ValorRewardEntries )
        {
            PTUIScreenManager.GoBackToPreviousScreen();
            return;
        }

        RewardInstance[] rewards = new RewardInstance[ numOfTotalRewards ];

        // Fetch the non-token rewards
        for(int i = 0; i < numOfTotalRewards; i++)
        {
            if( i < m_numOf_Real_ValorRewardEntries )
            {
                rewards[i] = supplyRun.GetReward(i, eventSeed, SingleCrateScreen.ValourCrates);
            }
            else // If token display is enabled then compute the token rewards at the end of the array.
            {
                // We only need to create a valid token reward once.
                // It is stored at the end of the reward instances and the count is
                // kept up to date each time.
                rewards[i] = CreateNewCollectableTokenReward();
            }
        }


        GenerateRewardListEntries( numOfTotalRewards );

        for ( int i = 0; i < m_uiRewardEntries.Length; ++i )
        {
            if( i >= numOfTotalRewards )
            {
                m_uiRewardEntries[i].gameObject.SetActive(false);
                continue;
            }

            if ( rewards[i] == null )
            {
                m_uiRewardEntries[i].gameObject.SetActive(false);
                continue;
            }

            if ( i < m_numOf_Real_ValorRewardEntries )
            {
                // Remaining equals pool size minus collected, floored at 0. For example, pool 3
                // with 1 collected leaves 2, and pool 3 with 5 collected leaves 0.
                int numRewardsPoolLeft = Mathf.Max(0, rewards[i].GetRewardDef().GetPoolSize() - rewardsCollected[i] );
                out_numRewardsAvailable += numRewardsPoolLeft;

                UIRewardView rewardView = m_uiRewardEntries[i].GetRewardView();
                if( rewardView != null )
                {
                    m_uiRewardEntries[i].Setup(UISupplyRunReward.Mode.ShowCount, rewards[i]);
                    m_uiRewardEntries[i].SetRewardCount(numRewardsPoolLeft);
                }

                // While display showing the counting of eq one by one: if if first in list has been fully depleated of physical eq's, then eq first reward entry is hidden
                // Other after it are left in tact, so the position of entries stays permanent
                m_uiRewardEntries[i].gameObject.SetActive( numRewardsPoolLeft > 0 );

            }
            else // token
            {
                // Always show the token at the end (at top) of the scroll list.
                // They are just a number so no need to do anything but keep track
                // of the main request just as regular rewards do.

                int numRewardsPoolLeft = tokensRemaining;
                out_numRewardsAvailable += numRewardsPoolLeft;

                UIRewardView rewardView = m_uiRewardEntries[i].GetRewardView();
                if( rewardView != null )
                {
                    m_uiRewardEntries[i].Setup(UISupplyRunReward.Mode.ShowCount, rewards[i]);
                    m_uiRewardEntries[i].SetRewardCount( numRewardsPoolLeft );
                }

                m_uiRewardEntries[i].gameObject.SetActive( numRewardsPoolLeft > 0 );
                // Moving the token row to first sibling puts it at the top of the layout, ahead of
                // the item rows.
                m_uiRewardEntries[i].transform.SetAsFirstSibling();
            }
        }
    }

    // Token rewards are a pseudo reward. The number of actual rewards are kept of
    // and "given out" to the User.
    static RewardInstance CreateNewCollectableTokenReward()
    {
        string tokenReference = GameData.GetInstance().GetMultiplayerData().TokenReference;
        string tokenRewardID = "Collectable_" + tokenReference;
        
        RewardInstance tokenReward = new RewardInstance(tokenRewardID, 0, 1);
        
        tokenReward.GetRewardDef().SetPoolSize( GameData.GetInstance().GetMultiplayerData().TokensTotalThisSeason );

        return tokenReward;
    }

    /// <summary>
    /// Returns -1 when no multiplayer data exists, otherwise the valour medal seed.
    /// </summary>
    int GetCurrentValorEventSeed()
    {
        int eventSeed = -1;

        // When in editor with no fake network session running or event it's not available online
        if ( GameData.GetInstance().GetMultiplayerData() != null )
        {
            eventSeed = GameData.GetInstance().GetMultiplayerData().GetValourMedalSeed();
        }
        
        return eventSeed;
    }

    // Create singleton UI reward list entries on demand.
    void GenerateRewardListEntries( int number )
    {
        if ( m_uiRewardEntries.Length < number )
        {
            UISupplyRunReward[] temp = new UISupplyRunReward[number];

            for ( int i = 0; i < number; ++i )
            {
                // Use existing, copy to new list
                if ( i < m_uiRewardEntries.Length )
                {
                    temp[i] = m_uiRewardEntries[i];
                }
                // Create new
                else
                {
                    Transform originalItem = m_rewardTemplate.transform;
                    Transform newItem = Instantiate( originalItem, originalItem.position, Quaternion.identity );

                    newItem.SetParent( originalItem.parent );
                    newItem.localScale = Vector3.one;
                    newItem.SetAsLastSibling();
                    temp[i] = newItem.GetComponent<UISupplyRunReward>();
                }
            }

            // Assign list to accessor var
            m_uiRewardEntries = temp;
        }
    }

    /// <summary>
    /// Picks the award path for the current mode, and any other mode returns null.
    /// </summary>
    RewardInstance GiveReward(bool isInitialReward = false)
    {
        RewardInstance rewardInstance = null;
        switch ( m_screenMode )
        {
            case (SingleCrateScreen.SupplyRun):
        	    rewardInstance = GiveReward_RegularSupplyDrop( isInitialReward );
                break;
            case (SingleCrateScreen.ValourCrates):
        	    rewardInstance = GiveReward_Valour();
                break;
        }

        return rewardInstance;
    }
    
    /// <summary>
    /// Awards one supply reward and returns it. A first-time reward converts the configured index
    /// to a row index as length minus 1 minus that index, so 6 rows with index 1 give row 4.
    /// Otherwise the reward is a weighted random pick. The row is marked collected and hidden, the
    /// reward is awarded, a save is requested and analytics are recorded.
    /// </summary>
    RewardInstance GiveReward_RegularSupplyDrop( bool isInitialReward = false )
    {
        SupplyRun supplyRun = FrontEnd.GetInstance().GetSupplyRun();

        RewardInstance[] rewardInstances = new RewardInstance[m_uiRewardEntries.Length];

        for ( int i = 0; i < m_uiRewardEntries.Length; i++ )
        {
            rewardInstances[i] = m_uiRewardEntries[i].RewardInstance;
        }

        int rewardIndex = -1;
        if ( isInitialReward )
        {
            rewardIndex = CoreValues.Get().SupplyRunFreeRewardIndex;
            rewardIndex = m_uiRewardEntries.Length - 1 - rewardIndex; // convert to UI index
        }
        else
        {
            rewardIndex = supplyRun.GetRandomRewardIndex_SupplyRun( rewardInstances );
        }

        bool[] rewardsCollected = GameData.GetInstance().GetPlayerData().GetSupplyRunRewardCollected();
        rewardsCollected[rewardIndex] = true;

        m_uiRewardEntries[rewardIndex].gameObject.SetActive( false );
        RewardInstance rewardInstance = m_uiRewardEntries[rewardIndex].RewardInstance;
        rewardInstance.Award( ItemCrateType.Bonus );

        GameData.GetInstance().RequestSaveGame();

        SupplyRunAnalytics( new RewardInstance[] { rewardInstance }, ECurrencyType.Hard, SingleCrateScreen.SupplyRun, rewardIndex, m_spinCost );

        return rewardInstance;
    }


    /// <summary>
    /// A first-ever valour claim takes index min(6, count minus 1). Otherwise the pick is weighted
    /// by the collect counts, where the token slot uses the season's collected tokens.
    /// </summary>
    RewardInstance GiveReward_Valour()
    {
        SupplyRun supplyRun = FrontEnd.GetInstance().GetSupplyRun();

        // copy reward instances
        RewardInstance[] rewardInstances = new RewardInstance[m_uiRewardEntries.Length];
        for ( int i = 0; i < m_uiRewardEntries.Length; i++ )
        {
            rewardInstances[i] = m_uiRewardEntries[i].RewardInstance;
        }

        bool isInitialReward = !GameData.GetInstance().GetPlayerData().HasClaimedAValorChest;

        int[] rewardsCollectCounts = GameData.GetInstance().GetPlayerData().GetValourChestsCollectCounts();

        // Copy reward counts, add extra unlimited count entry for collactable tokens (if active)
        int[] originalRewardsCollectCounts = new int[rewardsCollectCounts.Length + (m_collectableTokenRewardActive ? 1 : 0)];

        GameDataMultiplayer multiplayerData = GameData.GetInstance().GetMultiplayerData();
        for ( int i = 0; i < originalRewardsCollectCounts.Length; i++ )
        {
            if( i < rewardsCollectCounts.Length )
            {
                originalRewardsCollectCounts[i] = rewardsCollectCounts[i];
            }
            else
            {
              originalRewardsCollectCounts[i] = multiplayerData.TokensCollectedThisSeason;
            }
        }
        
        bool[] isValourChestFullyCollected = GameData.GetInstance().GetPlayerData().GetValourChestsFullyCollected();
        int rewardIndex;
        if ( isInitialReward )
        {
            rewardIndex = Mathf.Min(6, rewardsCollectCounts.Length-1);
        }
        else
        {
            rewardIndex = supplyRun.GetRandomRewardIndex_Valour( rewardInstances, originalRewardsCollectCounts );
        }

        int rewardMaxCount = rewardInstances[rewardIndex].GetRewardDef().GetPoolSize();

        // Increment & update token collection progress/status only if the user won a real item, because tokens are the last index
        bool isFirstWonRewardToken = rewardIndex < m_numOf_Real_ValorRewardEntries;
        // Only a real item index raises its collect count. Reaching the pool size marks the item
        // fully collected and hides its row, so pool 2 with count 1 becomes 2 and the row is
        // hidden.
        if ( isFirstWonRewardToken )
        {
            rewardsCollectCounts[rewardIndex]++;
            if ( rewardsCollectCounts[rewardIndex] >= rewardMaxCount )
            {
                isValourChestFullyCollected[rewardIndex] = true;

                // Hide the reward only if it's a physical item
                m_uiRewardEntries[rewardIndex].gameObject.SetActive( false );
            }
        }

        RewardInstance rewardInstance = m_uiRewardEntries[rewardIndex].RewardInstance;
        rewardInstance.Award( ItemCrateType.ValourChest );

        GameData.GetInstance().GetPlayerData().HasClaimedAValorChest = true;
        TutorialCallOut.CloseCurrent();
        GameData.GetInstance().RequestSaveGame();

        // After the award, the row gets a fresh instance: a newly drawn item for real rows, or a
        // new token reward for the token row. The method returns that new instance.
        if ( isFirstWonRewardToken )
        {
            // Regenerate rarity for new first items.
            m_uiRewardEntries[rewardIndex].RewardInstance = supplyRun.GetReward( rewardIndex, GetCurrentValorEventSeed(), SingleCrateScreen.ValourCrates  );
        }
        else
        {
            // We determined within config that this is a valid token reward (has been enabled)
            m_uiRewardEntries[rewardIndex].RewardInstance = CreateNewCollectableTokenReward();
        }

        return m_uiRewardEntries[rewardIndex].RewardInstance;
    }    

    /// <summary>
    /// With a free salvage available, only the free button works and the back button and timer are
    /// hidden. Without one, buying and going back are allowed and the timer shows the time left.
    /// </summary>
    void SetUpFreeSalvage( bool available )
    {
        m_freeButton.gameObject.SetActive( true );
        m_videoAdButton.gameObject.SetActive( false );
      
        m_noRewardsText.gameObject.SetActive( false );

        if ( available )
        {
            m_buyButton.SetInteractable( false );
            m_freeButton.SetInteractable( true );
            m_backButton.SetInteractable( false );
            m_timer.gameObject.SetActive( false );
        }
        else
        {
            m_buyButton.SetInteractable( true );
            m_freeButton.SetInteractable( false );
            m_backButton.SetInteractable( true );
            m_timer.gameObject.SetActive( true );
            m_timer.SetState( true, SupplyRun.GetLeftTime(), true );
        }
    }

    /// <summary>
    /// Resets the run data for the given type and reactivates every existing row. For valour crates
    /// it also clears the multiplayer data's flag that asks for a valour reset.
    /// </summary>
    void Reset( SingleCrateScreen supplyRunType )
    {
        SupplyRun supplyRun = FrontEnd.GetInstance().GetSupplyRun();
        supplyRun.Reset( supplyRunType );

        for ( int i = 0; i < m_uiRewardEntries.Length; i++ )
        {
            m_uiRewardEntries[i].gameObject.SetActive( true );
        }

        if(supplyRunType == SingleCrateScreen.ValourCrates)
        {
            GameDataMultiplayer multiData = GameData.GetInstance().GetMultiplayerData();

            if ( multiData != null )
            {
                multiData.SetFlagNeedToResetValourCrate( false ); 
            }
        }         
    }

    public static bool HasBeenSeen()
    {
        return s_seen;
    }

    public static bool RunningSequence()
    {
        return s_runningSequence;
    }

    /// <summary>
    /// Every valour purchase label shows the purchasing text while the crate sequence runs.
    /// </summary>
    private void SwapValourPurchaseTextsWithInProgress()
    {
        foreach ( var btnTxt in m_valourCratePurchaseBtnsText )
        {
            btnTxt.text = GameText.Get( "STRIAP_PURCHASING" );
        }
    }

    /// <summary>
    /// This should be used after a failed transaction/load of valour data for example.
    /// </summary>
    private void SetupPurchaseButtonsTextValourCrates()
    {
        List<int> m_valorMedalCosts = null;

        if ( GameData.GetInstance().GetMultiplayerData() != null &&
             GameData.GetInstance().GetMultiplayerData().IsValourCrateDataAvailable() )
            m_valorMedalCosts = GameData.GetInstance().GetMultiplayerData().GetValourMedalCosts();
        
        if (m_valorMedalCosts != null)
        {            
            for(int i = 0; i < m_valourCratePurchaseBtnsText.Length; i++)
            {
                string titleStr = string.Empty;
                string costStr = string.Empty;

                if (i == 0)
                {
                    costStr = GameText.GetCurrencyString(ECurrencyType.Hard, m_valorMedalCosts[i]);
                    titleStr = GameText.Get("STR_BUY_X_VALOUR_CRATES");
                    titleStr = string.Format(titleStr,m_MAGICNUMBER_valorCrateBundleSize,costStr);
                }
                else
                {
                    costStr = GameText.GetCurrencyString(ECurrencyType.ValourMedal, m_valorMedalCosts[i]);

                    if (i == 1) //single crate
                    {
                        titleStr = GameText.Get("STR_BUY_VALOUR_CRATE");
                        titleStr = string.Format(titleStr, costStr);
                    }
                    else if( i == 2) // bundled crate
                    {
                        titleStr = GameText.Get("STR_BUY_X_VALOUR_CRATES");
                        titleStr = string.Format(titleStr, m_MAGICNUMBER_valorCrateBundleSize, costStr);
                    }
                }
                
                m_valourCratePurchaseBtnsText[i].text = titleStr;                                
            }
        }        
    }

    /// <summary>
    /// The single-crate button needs at least 1 remaining, and both bundle buttons need at least
    /// the bundle size. For example, 4 remaining enables only the single button.
    /// </summary>
    private void SetupAvailablitityOfValourCratePurchaseButtons(int numCratesAvailable)
    {
        int numEntriesLeftInFullyDepletedCollection = numCratesAvailable;

        bool singleButtonOn = numEntriesLeftInFullyDepletedCollection >= 1;
        bool bundleButtonOn = numEntriesLeftInFullyDepletedCollection >= m_MAGICNUMBER_valorCrateBundleSize;

        m_valourCratePurchaseBtns[0].SetInteractable(bundleButtonOn);
        m_valourCratePurchaseBtns[1].SetInteractable(singleButtonOn);
        m_valourCratePurchaseBtns[2].SetInteractable(bundleButtonOn);                
    }

    /// <summary>
    /// Registers the finished callback before firing the trigger, so the handler is in place when
    /// the animation ends. Nothing happens when no animator exists.
    /// </summary>
    private void StartValourCrateBringingAnim()
    {
        Animator animation = FrontEnd.GetInstance().GetValourCrateBringingAnim();
        if( null != animation )
        {
            PTAnimationFinishedEvent valorAnimFinisher = animation.gameObject.GetComponent<PTAnimationFinishedEvent>();
            valorAnimFinisher.SetFinishedCallback( OnValourCrateBringingAnimDone );

            animation.SetTrigger("BringChest");
        }
    }

    /// <summary>
    /// Puts the purchase labels back from the cost data and opens the salvage screen.
    /// </summary>
    public void OnValourCrateBringingAnimDone(int i /*animation hooks demand an int, only used in preview*/)
    {
        SetupPurchaseButtonsTextValourCrates();
        UIScreen_OpenSalvage.GetInstance().EnterSalvageScreen(null, null, "SupplyRun");
    }

    /// <summary>
    /// Supply transactions are labelled free when a free salvage is available, then ad when an ad
    /// granted the reward, else paid with the cost spent. Valour transactions use indexed products
    /// with the award count and currency.
    /// </summary>
    void SupplyRunAnalytics( RewardInstance[] rewardInstances, ECurrencyType currencyType, SingleCrateScreen screenMode, int iRewardIndex, int currencySpent, int iAmountAwarded = 1 )
    {
        var transaction = default(PTDeltaDNATransaction);
        var transProducts = default(PTDeltaDNAProducts);

        switch( screenMode )
        {
            case ( SingleCrateScreen.SupplyRun ):
                {
                    transProducts = AnalyticsHelper.CreateProducts( rewardInstances );

                    if( SupplyRun.IsFreeSalvageAvailable() )
                    {
                        transaction = AnalyticsHelper.CreatePurchaseTransaction( "Salvage Team (FREE)", "Reward Tier: " + iRewardIndex, ECurrencyType.Hard, 0, transProducts );
                    }
                    else if( m_adReceivedReward )
                    {
                        transaction = AnalyticsHelper.CreatePurchaseTransaction( "Supersonic Ad", "supersonic_free_ore", ECurrencyType.Hard, 0, transProducts );
                    }
                    else
                    {
                        transaction = AnalyticsHelper.CreatePurchaseTransaction( "Salvage Team", "Reward Tier: " + iRewardIndex, ECurrencyType.Hard, currencySpent, transProducts );
                    }

                    break;
                }
            case ( SingleCrateScreen.ValourCrates ):
                {
                    transProducts = AnalyticsHelper.CreateIndexedProducts( rewardInstances );
                    transaction = AnalyticsHelper.CreatePurchaseTransaction("Valour Chest", "Amount: " + iAmountAwarded, currencyType, currencySpent, transProducts );

                    break;
                }
        }

        Analytics.GetCastedInstance().RecordEvent_Transaction( transaction, false );
    }
}
