/*
 * Pause screen for a mission. Enter shows carried loot, hides prologue-only buttons and writes the
 * mission name and objective. It also swaps the game music for pause music after storing the clip,
 * resume time and volume. Resume, restart and exit all call OnLeavePauseMenu, which restarts the
 * stored clip at the stored time. Restart and exit first offer the loot revive dialog when loot is
 * held, and confirming it calls RestartMission or ExitMission directly. Outside periodic
 * challenges, both of those reduce structural integrity from the player's health.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class UIScreen_PauseMenu : UIScreen
{
    public GameObject m_cheatButtons;
    public DrateLinMeshPro m_cheatStarsText;

    public GameObject[] m_hideDuringPrologue;

    public GameObject[] m_hideDuringCutscenes;

    public DrateLinMeshPro m_SFXButtonText;
    public DrateLinMeshPro m_musicButtonText;
    public DrateLinMeshPro m_VOButtonText;

    public UINavButton m_SFXButton;
    public UINavButton m_MusicButton;
    public UINavButton m_VOButton;

    public DrateLinMeshPro m_missionName;
    public DrateLinMeshPro m_missionObjective;

    public PTUIDialogDefinition m_lootReviveNag;

    public LostLootDisplay m_lootCrates;

    public PTUIDialogDefinition m_exitGameDialogDef;

    private const string c_PauseMusicID = "CM_Briefing";

    /// <summary>
    /// Clip, resume time and volume of the game music, stored in Enter and used by OnLeavePauseMenu
    /// to resume it.
    /// </summary>
    string m_InGameMusicID = string.Empty;

    private const float c_TimeToFadeOutGameMusic = 1.0f;

    private float m_timeInGameMusicStopped = 0.0f;

    private float m_prevClipVol = 1.0f;

    public override void Enter()
    {

        // The currency bar is shown only once the prologue is done.
        EnableCurrencyBar(GameData.GetInstance().IsPrologueDone());

        base.Enter();

        // Update the loot crates that possibly need to be shown
        List<InventoryItem> items = ScoreData.GetInstance().GetCurrentLoot();
        if (null != m_lootCrates)
        {
            m_lootCrates.Show(items);
        }



        m_cheatButtons.SetActive(false);

        // Hide buttons that are not needed during the prologue
        foreach (GameObject obj in m_hideDuringPrologue)
        {
            obj.SetActive(!GameData.GetInstance().IsPrologueActive());
        }


        GameDataLevel level = GameData.GetInstance().GetSelectedLevel();
        GameDataChallenge challenge = GameData.GetInstance().GetSelectedChallenge();

        // Periodic challenges take their title and info from the active challenge; if none is
        // active, the labels keep their previous text.
        if (challenge.IsPeriodicChallenge())
        {
            GameDataPeriodicChallengeBase periodicChallenge = GameData.GetInstance().GetActivePeriodicChallenge();
            if (periodicChallenge != null)
            {
                m_missionName.text = periodicChallenge.GetFormattedEventName();
                m_missionObjective.text = periodicChallenge.GetFormattedEventInfo();
            }
        }
        else
        {
            m_missionName.text = level.GetMissionTitle();

            string challengeId = challenge.GetID();
            // The Story challenge uses its own short description ID. Other IDs build keys from the
            // upper-cased ID; for example, an ID of Defend reads STRL_OBJECTIVE_DEFEND for the
            // title and STRL_OBJECTIVE_DEFEND_DESC_SHORT for the text, joined by a colon.
            if (challengeId == "Story")
            {
                m_missionObjective.text = GameText.Get(challenge.GetShortDesc());
            }
            else
            {
                string challengeDescID = "STRL_OBJECTIVE_" + challengeId.ToUpper() + "_DESC_SHORT";
                string objectiveName = GameText.Get("STRL_OBJECTIVE_" + challenge.GetID().ToUpper()).ToUpper() + ": ";
                m_missionObjective.text = objectiveName + GameText.Get(challengeDescID);
            }
        }

        // The resume point is set one fade length past the current clip time, since the game track
        // keeps playing while it fades out; for example, 42.0 s gives 43.0 s.
        m_timeInGameMusicStopped = PTMusic.GetInstance().GetCurrentClipTime() + c_TimeToFadeOutGameMusic;
        m_InGameMusicID = PTMusic.GetInstance().GetCurrentClipMusicID();
        m_prevClipVol = PTMusic.GetInstance().GetStoredVolume();
        PTMusic.GetInstance().PlayMusic(c_PauseMusicID, true, c_TimeToFadeOutGameMusic, 1.0f, 0.0f, false);

        UpdateAudioButtonText();
    }


    /// <summary>
    /// Drops any previewed structural integrity change when the screen closes.
    /// </summary>
    public override void Exit()
    {
        GameData.GetInstance().GetPlayerData().ResetPreviewedStructuralIntegrity();
    }

    /// <summary>
    /// Charges structural integrity with the health left as a fraction clamped to 0 to 1; for
    /// example, 30 of 120 HP gives 0.25, and previewOnly is passed through. Skipped during periodic
    /// challenges and when there is no player.
    /// </summary>
    protected void ReduceStructuralIntegrity(bool previewOnly = false)
    {
        if (!GameData.GetInstance().IsPeriodicChallengeActive())
        {
            Player player = Game.GetInstance().GetPlayer();
            if (player != null)
            {
                float integrity = Mathf.Clamp(player.GetHP() / player.GetInitialHP(), 0.0f, 1.0f);
                GameData.GetInstance().GetPlayerData().ReduceStructuralIntegrity(integrity, previewOnly);
            }
        }        
    }

    public void ResumeButtonPressed()
    {
        Game.GetInstance().ExitUI(EExitUIType.Resume);

        OnLeavePauseMenu();
    }

    /// <summary>
    /// Restart goes through the player's integrity check, which takes RequestRestartMission as its
    /// success callback.
    /// </summary>
    public virtual void RestartButtonPressed()
    {
        GameDataPlayer player = GameData.GetInstance().GetPlayerData();
        player.DoIntegrityCheckForMissionStart(new GameDataPlayer.OnIntegrityCheckOKDelegate(RequestRestartMission));
    }

    /// <summary>
    /// Runs the restart at once unless the loot dialog was queued, in which case that dialog's
    /// confirm button runs it.
    /// </summary>
    public void RequestRestartMission()
    {
        if (!DoLootReviveNag(ELootNagFunction.Restart))
        {
            RestartMission();
        }
    }

    public void RestartMission()
    {
        ReduceStructuralIntegrity();

        Game.GetInstance().ExitUI(EExitUIType.Restart);
        OnLeavePauseMenu();

        if (Game.GetInstance().GetPlayer().IsInMeleeMode())
        {
            PTMusic.GetInstance().IncreaseVolume(1.0f, 1.0f);
        }
    }

    public virtual void ExitButtonPressed()
    {
        if (!DoLootReviveNag(ELootNagFunction.Quit))
        {
            ExitMission();
        }
    }

    public void ExitMission()
    {
        ReduceStructuralIntegrity();
        Game.GetInstance().ExitUI(EExitUIType.ExitToFE);

        OnLeavePauseMenu();

        if (Game.GetInstance().GetPlayer().IsInMeleeMode())
        {
            PTMusic.GetInstance().IncreaseVolume(1.0f, 1.0f);
        }

        Analytics.GetCastedInstance().RecordEvent_MissionAbandoned();
    }
    
    /// <summary>
    /// Returns true when loot is held and the loot revive dialog has been queued, with its confirm
    /// button wired to RestartMission or ExitMission for the given function; callers then wait for
    /// that button. Returns false with no loot, so the caller acts at once.
    /// </summary>
    bool DoLootReviveNag(ELootNagFunction func)
    {
        List<InventoryItem> items = ScoreData.GetInstance().GetCurrentLoot();
        bool isLootUp = items.Count > 0;

        if (isLootUp)
        {
            PTUIDialogBase listDialog = PTUIDialogManager.GetListedDialog("UIDialog_LootReviveNag");
            UIDialog_LootReviveNag dlg = listDialog as UIDialog_LootReviveNag;
            m_lootReviveNag.SetDialog(dlg);
            dlg.SetUp(items, ELootNagLocation.PauseScreen, func);
            UnityEvent onConfirm = new UnityEvent();
            if (func == ELootNagFunction.Restart)
            {
                onConfirm.AddListener(RestartMission);
            }
            if (func == ELootNagFunction.Quit)
            {
                onConfirm.AddListener(ExitMission);
            }

            m_lootReviveNag.SetOnButtonAEvent(onConfirm);
            
            PTUIDialogManager.QueueDialog(m_lootReviveNag, PTUIDialogManager.BackgroundMode.Blur, 0);

            return true;
        }

        return false;
    }


    public void CheatyIWinButtonPressed(bool win)
    {
    }

    public void CheatyToggleWinStars()
    {
    }


    /// <summary>
    /// Restores the game music with the clip, volume and resume time stored in Enter, then lets the
    /// audio system leave its paused state.
    /// </summary>
    protected void OnLeavePauseMenu()
    {
        if (Game.GetInstance().GetPlayer().IsInMeleeMode())
        {
            PTMusic.GetInstance().IncreaseVolume(1.0f, 1.0f);
        }

        PTMusic.GetInstance().PlayMusic(m_InGameMusicID, true, m_prevClipVol, 1.0f, m_timeInGameMusicStopped, true);

        PTAudio.GetInstance().OnExitPause();
    }


    public void ToggleSFX()
    {
        UIActions.GetInstance().ToggleSFX();

        UpdateAudioButtonText();
    }

    public void ToggleMusic()
    {
        UIActions.GetInstance().ToggleMusic();

        UpdateAudioButtonText();
    }

    public void ToggleVO()
    {
        UIActions.GetInstance().ToggleVO();

        UpdateAudioButtonText();
    }

    /// <summary>
    /// A volume of 0 or below counts as off. Music shows as unavailable whenever the external audio
    /// handler is active, whatever its volume.
    /// </summary>
    void UpdateAudioButtonText()
    {
        float sfx = GameData.GetInstance().GetSettings().SfxVolume;
        float music = GameData.GetInstance().GetSettings().MusicVolume;
        float vo = GameData.GetInstance().GetSettings().VOVolume;

        if (sfx <= 0.0f)
        {
            m_SFXButtonText.text = GameText.Get("STR_SFX_OFF");
            m_SFXButton.SetSelected(false);
        }
        else
        {
            m_SFXButtonText.text = GameText.Get("STR_SFX_ON");
            m_SFXButton.SetSelected(true);
        }

        if (ExternalAudioHandler.Active)
        {
            m_musicButtonText.text = GameText.Get("STR_MUSIC_UNAVAILABLE");
            m_MusicButton.SetSelected(false);
        }
        else if (music <= 0.0f)
        {
            m_musicButtonText.text = GameText.Get("STR_MUSIC_OFF");
            m_MusicButton.SetSelected(false);
        }
        else
        {
            m_musicButtonText.text = GameText.Get("STR_MUSIC_ON");
            m_MusicButton.SetSelected(true);
        }

        if (vo <= 0.0f)
        {
            m_VOButtonText.text = GameText.Get("STR_VO_OFF");
            m_VOButton.SetSelected(false);
        }
        else
        {
            m_VOButtonText.text = GameText.Get("STR_VO_ON");
            m_VOButton.SetSelected(true);
        }
    }

    public void ShowExitGameDialog()
    {

    }

    public void ExitGame()
    {
    }
}
