/*
 * Sets up the screen shown after a failed mission and routes the player to revive, restart or
 * quit. Enter shows the failure reason and a tip with an optional portrait. When revives are
 * allowed, it also shows the lost loot, a revive info cycler and possibly a rewarded-video button,
 * and positions the dialog around them. A revive spends one Revive consumable; with none held, it
 * opens a shop dialog that can call the revive again. Restart and quit first show a loot reminder
 * when loot is at stake, with the real action attached to that dialog's button.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIScreen_FailureScreen : UIScreen
{
    public GameObject m_lostLootPanel;
    public DrateLinMeshPro m_reasonLabel;
    public RectTransform m_dialoguePanel;
    public DrateLinMeshPro m_dialogueText;
    public UnityEngine.UI.Image m_dialogueImage;
    public UINavButton m_abortButton;
    public UINavButton m_restartButton;
    public DrateLinMeshPro m_reviveButtonText;
    public UINavButton m_reviveButton;
    public DrateLinCycler m_reviveInfoTextCycler;
    public LostLootDisplay m_lostLootDisplay;
    public PTUIDialogDefinition m_lootReviveNag;

    /// <summary>
    /// Loot from the current results that a revive would keep. It is null when revives are off and
    /// after the screen exits, which suppresses the loot reminder.
    /// </summary>
    public List<InventoryItem> m_lostLoot;
    [SerializeField] private PTUIDialogDefinition m_buyRevivesDialogDefinition;
    [SerializeField] private UIAdButton m_videoAdButton;

    private bool m_hasLostLoot = false;
    /// <summary>
    /// Number of Revive consumables one revive spends; reset to 1 on each Enter.
    /// </summary>
    private int m_reviveCost = 1;
    /// <summary>
    /// Dialog panel x positions: centred when no loot panel is shown, shifted left to make room
    /// beside it.
    /// </summary>
    private const float k_centredDialogPanelX = 0f;
    private const float k_offsetDialogPanelX = -180.0f;
    private const float k_reviveInfoMessageTime = 2.5f;
    /// <summary>
    /// Cached at the end of Enter; Update only drives the ad button once this is set.
    /// </summary>
    private GameDataAdvertising m_advertisingData;

    public override void Enter()
    {
        // Results are read before base.Enter and reused below for the lost loot list.
        ScoreDataResults results = ScoreData.GetInstance().GetResults();
        base.Enter();

        string failureMessage = Game.GetInstance().GetLevelManager().GetFailureMessageID();
        // A missing failure message ID falls back to the generic death string.
        if (failureMessage == null)
        {
            failureMessage = "STR_FAILURE_DEATH";
        }
        m_reasonLabel.text = GameText.Get(failureMessage);

        bool bCanRevive = GameData.GetInstance().IsReviveAllowed();
        bool bFreshKnight = !GameData.GetInstance().GetPlayerData().HasUsedReviveBefore();
        m_hasLostLoot = false;
        m_lostLoot = null;

        GameDataFailureTips failureTips = GameData.GetInstance().GetFailureTips();
        string tipOfTheDay = GameText.Get(failureTips.GetTip());
        UICharacterPortrait portrait = UICharacterPortraits.GetInstance().FindById(failureTips.GetTipPortraitID());

        if (portrait != null)
        {
            m_dialogueImage.sprite = portrait.m_portrait;
            // Prefixes the tip with the speaker's name on its own coloured line.
            tipOfTheDay = string.Format("<#FEBD06>{0}:</color>\n{1}", GameText.Get(portrait.m_nameStringID), tipOfTheDay);
        }

        m_dialogueText.text = tipOfTheDay;

        // Hidden by default; only the revive branch below can show it again.
        m_videoAdButton.gameObject.SetActive(false);

        // Without revives there is nothing to recover, so the loot panel and revive info are
        // hidden and the dialog is centred.
        if (!bCanRevive)
        {
            // remove loot panel and dead PT
            m_reviveButton.gameObject.SetActive(false);
            m_lostLootPanel.SetActive(false);
            Vector2 dialogPosition = m_dialoguePanel.anchoredPosition;
            dialogPosition.x = k_centredDialogPanelX;
            m_dialoguePanel.anchoredPosition = dialogPosition;

            m_reviveInfoTextCycler.gameObject.SetActive(false);
        }
        else
        {
            m_reviveButton.gameObject.SetActive(true);

            /// Accommodate the extra view button
            RectTransform reviveInfoRect = m_reviveInfoTextCycler.gameObject.GetComponent<RectTransform>();
            Vector2 rectSize = reviveInfoRect.sizeDelta;
            // The video button appears only when the server setting, which defaults to false, is
            // on and an advert is available. The revive info area then narrows from 440 to 330 to
            // make room for it.
            if (ServerSettingsInterface.GetInstance().GetBool("Gameplay.IsVideoAdFreeRevive", false) &&
                PTAdvertisingRewardedVideo.IsVideoAdvertAvailable()
               )
            {
                m_videoAdButton.gameObject.SetActive(true);
                m_videoAdButton.SetText(GameText.Get("STR_REVIVE"));
                rectSize.x = 330;
            }
            else
            {
                rectSize.x = 440;
            }
            reviveInfoRect.sizeDelta = rectSize;

            m_reviveInfoTextCycler.gameObject.SetActive(true);

            // The cast requires the results' loot to be a List<InventoryItem>.
            m_lostLoot = (List<InventoryItem>)results.m_loot;
            m_hasLostLoot = (m_lostLoot.Count > 0);
            m_lostLootDisplay.Show(m_lostLoot);
            m_lostLootPanel.SetActive(m_hasLostLoot);
            SetupReviveInfoMessages();

            Vector2 dialogPosition = m_dialoguePanel.anchoredPosition;
            // Shifted left only when the loot panel is visible beside it.
            dialogPosition.x = m_hasLostLoot ? k_offsetDialogPanelX : k_centredDialogPanelX;
            m_dialoguePanel.anchoredPosition = dialogPosition;

            m_reviveCost = 1;
            m_reviveButton.SetHighlighted(true);
        }

        // A player who has never revived cannot restart or abort while a revive is possible.
        // Without revives, both buttons stay usable.
        if (bCanRevive && bFreshKnight)
        {
            // stop player restarting from start after they die, use revive instead.
            m_restartButton.SetInteractable(false);
            m_abortButton.SetInteractable(false);
        }
        else
        {
            m_restartButton.SetInteractable(true);
            m_abortButton.SetInteractable(true);
        }

        PTAudio.GetInstance().Play("MissionFail",
                                        base.transform.position);

        m_advertisingData = GameData.GetInstance().GetAdvertisingData();

        // Called here so the ad button shows the right state before the first frame update.
        Update();
    } // Enter

    /// <summary>
    /// Each frame, shows the ad as available or shows the time until free revives return. It does
    /// nothing until Enter has cached the advertising data.
    /// </summary>
    private void Update()
    {
        if (m_advertisingData != null)
        {
            if (m_advertisingData.IsFreeReviveAvailable())
            {          
                m_videoAdButton.SetAdActive(true);
            }
            else
            {
                m_videoAdButton.SetAdActive(false);
                System.TimeSpan ts = m_advertisingData.GetFreeRevivesLeftTime();
                m_videoAdButton.UpdateTimer(ts);
            }
        }
    }

    /// <summary>
    /// Fills the cycler with a recover or continue prompt, chosen by whether loot was lost,
    /// followed by the player's current Revive count.
    /// </summary>
    private void SetupReviveInfoMessages()
    {
        m_reviveInfoTextCycler.ClearStrings();
        if (m_hasLostLoot)
        {
            m_reviveInfoTextCycler.AddString(GameText.Get("STR_REVIVETORECOVER"));
        }
        else
        {
            m_reviveInfoTextCycler.AddString(GameText.Get("STR_REVIVETOCONTINUE"));
        }

        GameDataConsumable consumableData = GameData.GetInstance().GetConsumables().Get(EConsumable.Revive);
        int count = consumableData.GetCount();
        m_reviveInfoTextCycler.AddString(string.Format(GameText.Get("STR_CURREVIVECOUNT"), count));
    } // SetupReviveInfoMessages

    public virtual void RestartButtonPressed()
    {
        GameDataPlayer gameDataPlayer = GameData.GetInstance().GetPlayerData();
        // Restart goes through the mission-start integrity check, which receives
        // RequestRestartMission as its continuation.
        gameDataPlayer.DoIntegrityCheckForMissionStart(RequestRestartMission);
    } // RestartButtonPressed

    /// <summary>Request a restart, allowing the loot nag first.</summary>
    public void RequestRestartMission()
    {
        // When the loot reminder is queued, its button performs the restart, so the direct restart
        // runs only if no reminder was shown.
        if (!DoLootReviveNag(ELootNagFunction.Restart))
            RestartMission();
    } // RequestRestartMission

    /// <summary>Restart the mission.</summary>
    public void RestartMission()
    {
        Game.GetInstance().ExitUI(EExitUIType.Restart);
        OnExitScreen();
    } // RestartMission

    public void ReviveButtonPressed()
    {
        GameDataConsumable consumableData = GameData.GetInstance().GetConsumables().Get(EConsumable.Revive);
        int count = consumableData.GetCount();
        // Spends m_reviveCost and records the revive in both the results and the player data
        // before returning to gameplay. With none held, the shop dialog gets this method back as
        // its follow-up.
        if (count > 0)
        {
            consumableData.Consume(m_reviveCost);
            ScoreData.GetInstance().GetResults().m_reviveCount++;
            GameData.GetInstance().GetPlayerData().UseARevive();
            Game.GetInstance().ExitUI(EExitUIType.Revive);
            OnExitScreen();
        }
        else
        {
            GoToShop(EConsumable.Revive);
        }
    } // ReviveButtonPressed

    /// <summary>Go back the Launchers and allow loot nag.</summary>
    public void ContinueButtonPressed()
    {
        // Same pattern as restart: the reminder dialog runs DoContinue when it is shown; otherwise
        // DoContinue is called here.
        if (!DoLootReviveNag(ELootNagFunction.Quit))
            DoContinue();
    } // ContinueButtonPressed

    /// <summary>Go back the Launchers.</summary>
    public void DoContinue()
    {
        Game.GetInstance().ExitUI(EExitUIType.ExitToFE);
        OnExitScreen();
        // The abandonment is recorded after the screen has been exited.
        Analytics.GetCastedInstance().RecordEvent_MissionAbandoned();
    } // DoContinue

    /// <returns>True of the nag exists and has begun, then restart and continue are both heavily context sensitive.</returns>
    private bool DoLootReviveNag(ELootNagFunction func)
    {
        /// Only occur if they have some loot to protect.
        if (m_lostLoot != null && m_lostLoot.Count > 0)
        {
            // Queue the dialog
            PTUIDialogBase listedDialog = PTUIDialogManager.GetListedDialog("UIDialog_LootReviveNag");
            // Returns true only when loot is at stake and the reminder is queued. Callers then
            // skip their own action, which runs later from the dialog's A button.
            UIDialog_LootReviveNag lootReviveNagDialog = listedDialog as UIDialog_LootReviveNag;
            m_lootReviveNag.SetDialog(lootReviveNagDialog);
            lootReviveNagDialog.SetUp(m_lostLoot, ELootNagLocation.PauseScreen, func);

            // Set up the events to follow when we're done.
            UnityEngine.Events.UnityEvent events = new UnityEngine.Events.UnityEvent();

            // A single listener matching func is added, so button A completes the action the
            // player actually chose.
            if (func == ELootNagFunction.Restart)
                // Will quite the game and restart even if we never leave this scene.
                events.AddListener(RestartMission);

            if (func == ELootNagFunction.Quit)
                events.AddListener(DoContinue);

            m_lootReviveNag.SetOnButtonAEvent(events);

            // Throw up the dialog
            PTUIDialogManager.QueueDialog(m_lootReviveNag);

            return true;
        }
        return false;
    } // DoLootReviveNag

    public void OnExitScreen()
    {
        // Clearing the loot stops any later reminder for this failure, and the music and audio
        // low-pass filters are switched off.
        m_lostLoot = null;
        PTMusic.GetInstance().DisableLowPassFilter();
        PTAudio.GetInstance().DisableLowPassFilter();
    }

    public void PurchaseSuccessful()
    {
    } // PurchaseSuccessful

    public void GoToShop(EConsumable type)
    {
        // Queued first and then populated with the consumable type and ReviveButtonPressed as the
        // follow-up.
        UIDialog_InsufficientConsumables dialog = (UIDialog_InsufficientConsumables)PTUIDialogManager.GetListedDialog("UIDialog_InsufficientConsumables");

        PTUIDialogManager.QueueDialog(dialog);
        dialog.PopulatePanels(type, PurchaseSuccessful, ReviveButtonPressed);
    } // GoToShop

    public void DisplayAdvertDialog()
    {
        WatchAdForFreeRevive();
    }

    private void WatchAdForFreeRevive()
    {
        // Logs the start with the mission name; FinishedWatchingAd and ClosedVideoAd are the two
        // completion callbacks.
        Analytics.GetCastedInstance().RecordEvent_AdVideoStarted("FailureScreen_FreeRevive", Analytics.GetCurrentMissionName());

        PTAdvertisingRewardedVideo.DisplayVideoAdvert(FinishedWatchingAd, ClosedVideoAd);
    }

    private void FinishedWatchingAd(bool isAllowReward)
    {
        // For some reason we don't get a call back from SuperSonic when the user skips an ad early.
        // This being the case we have decided not to reward any further user's if an ad is skipped in certain advert network providers
        if (isAllowReward == true)
        {
            // Only a rewarded view counts toward the free-revive limit and grants one Revive. The
            // reward dialog's continue button then spends it through ReviveButtonPressed.
            GameData.GetInstance().GetAdvertisingData().IncrementUsedFreeReviveCounter();
            GameData.GetInstance().GetConsumables().AddConsumables(EConsumable.Revive, 1);

            UIDialog_AdReward dlg = (UIDialog_AdReward)PTUIDialogManager.GetListedDialog("UIDialog_AdReward");
            PTUIDialogManager.QueueDialog(dlg);
            string str = GameText.Get(GameData.GetInstance().GetConsumables().Get(EConsumable.Revive).GetNameStringId());
            dlg.SetMessage(string.Format(GameText.Get("STR_WATCH_VIDEO_COMPLETION_EVENT"), str));
            dlg.SetOnContinuePressed(ReviveButtonPressed);

            // The Video Revive is a free Ad, still create delta dna Event
            PTDeltaDNAProducts event_products = new PTDeltaDNAProducts();
            // The free revive is still logged as a transaction of one Revive costing zero hard
            // currency.
            event_products.
                AddItem(AnalyticsHelper.
                CreateConsumableItem(EConsumable.Revive, 1));

            PTDeltaDNATransaction event_data = AnalyticsHelper.CreatePurchaseTransaction("Supersonic Ad", "supersonic_free_revive",
                                                                                        ECurrencyType.Hard, 0, event_products);

            Analytics.GetCastedInstance().RecordEvent_Transaction(event_data, false);
        }

        // The finish is logged whether or not the reward was allowed.
        Analytics.GetCastedInstance().RecordEvent_AdVideoFinished("FailureScreen_FreeRevive", isAllowReward, Analytics.GetCurrentMissionName());
    }

    private void ClosedVideoAd()
    {
        // Closing the ad logs an unrewarded finish only when no finish was recorded, so the same
        // view is not counted twice.
        if (!Analytics.GetCastedInstance().GetStatsTracker().IsVideoAdvertFinished())
        {
            Analytics.GetCastedInstance().RecordEvent_AdVideoFinished("FailureScreen_FreeRevive", false, Analytics.GetCurrentMissionName());
        }
    }
}
