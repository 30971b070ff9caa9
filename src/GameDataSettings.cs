using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Holds all the settings data for the game, making it easy to save and load settings.
/// </summary>
public class GameDataSettings
{
    /// <summary>
    /// These defaults only apply before Load runs; Load repeats the same numbers as its fallbacks,
    /// so keep both in step.
    /// </summary>
    public float MusicVolume = 0.4f;
    public float SfxVolume = 1.0f;
    public float VOVolume;

    public bool FacebookLoginRewarded; // Whether the facebook login reward has been given before.
    public bool TwitterLoginDone; // Whether the player has been logged into twitter.
    public bool ReceiveUpdates;

    public int NewsIndexRead = -1; // For testing whether players have recently read a news item.
    public List<string> RewardedInvitedFBFriendID = new List<string>(); //ID's of the invited friends that we have rewarded.

    public int UserFacingVisQualityLevel = -1;
    public int UserFacingResolutionLevel = -1;
    public int UserFacingLimitTo30FPS = -1;
    public bool CombatDamageTextEnabled;

    public bool PlayerHasEverCheatedHardCurrency;
    public bool PlayerHasEverCheatedSoftCurrency;
    public bool PlayerHasEverCheatedJailbreak;
    public bool PlayerHasEverCheatedReceiptValidation;

    public bool PlayerHasRatedGameBefore;
    public int  PlayerDeclinedToRateGameCount;
    public bool PlayerDeclinedToRateGameForever;

    public int MissionCompletedCountSinceLastReviewGameDialogPrompted;


    public string GPIDOnAccountUpgrade = string.Empty; //Tracks the original GPID being used when the player logged in, so if that changes after account upgrade, we know, and thus warn the player (key is set when account upgrade completes).
    public bool StubberOverheatDialogShown;
    public bool MostRecentReceiptIsInvalid;
    public bool SeenTutorial_Zoom_3DTouch;  //Tracks if the player has seen the 3D Touch style zoom tutorial for the showzoomtutorial AI action
    public bool SeenTutorial_Zoom_Pencil;   //Tracks if the player has seen the Pencil style zoom tutorial for the showzoomtutorial AI action
    public bool SeenTutorial_Cannon_3DTouch;    //Tracks if the player has seen the 3D Touch style cannon tutorial for the showcannontutorial AI action
    public bool SeenTutorial_Cannon_Pencil;     //Tracks if the player has seen the Pencil style cannon tutorial for the showcannontutorial AI action
    public bool SeenTutorial_Cannon_TwoFingers; //Tracks if the player has seen the Two Fingers style cannon tutorial for the showcannontutorial AI action

    public bool BlockUsernamePasswordAuth;//Tracks if the player has logged in with a new device and therefore a 3rd party auth method when they previously logged in using username and password so we can block it.


    /// <summary>
    /// The constructor registers Load and Save with GameData, so build this object only once or the
    /// handlers run more than once.
    /// </summary>
    public GameDataSettings()
    {
        // Register save/load.
        GameData.GetInstance().RegisterSaveGameHandlers(Load, Save);
    }


    ////////////////////////////////////////

    public void Load(RenleRen kvs)
    {

        // Read music/sfx settings.
        MusicVolume = kvs.GetFloat("Settings.MusicVolume", 0.4f);
        SfxVolume = kvs.GetFloat("Settings.SFXVolume", 1.0f);
        VOVolume = kvs.GetFloat("Settings.VOVolume", 0.0f);

        FacebookLoginRewarded = kvs.GetBool("Settings.FacebookLoginRewarded", false);
        TwitterLoginDone = kvs.GetBool("Settings.TwitterLoginDone", false);
        ReceiveUpdates = kvs.GetBool("Settings.ReceiveUpdates", false);

        NewsIndexRead = kvs.GetInt("Settings.NewsIndexRead", -1);

        CombatDamageTextEnabled = kvs.GetBool("Settings.CombatDamageTextEnabled", false);

        PlayerHasEverCheatedHardCurrency = kvs.GetBool("Settings.PlayerHasEverCheatedHardCurrency", false);
        PlayerHasEverCheatedSoftCurrency = kvs.GetBool("Settings.PlayerHasEverCheatedSoftCurrency", false);
        PlayerHasEverCheatedJailbreak = kvs.GetBool("Settings.PlayerHasEverCheatedJailbreak", false);
        PlayerHasEverCheatedReceiptValidation = kvs.GetBool("Settings.PlayerHasEverCheatedReceiptValidation", false);

        PlayerHasRatedGameBefore = kvs.GetBool("Settings.PlayerHasRatedGameBefore", false);
        PlayerDeclinedToRateGameCount = kvs.GetInt("Settings.PlayerDeclinedToRateGameCount", 0);
        PlayerDeclinedToRateGameForever = kvs.GetBool("Settings.PlayerDeclinedToRateGameForever", false);

        MissionCompletedCountSinceLastReviewGameDialogPrompted = kvs.GetInt("Settings.MissionCompletedCountSinceLastReviewGameDialogPrompted", 0);

        StubberOverheatDialogShown = kvs.GetBool("Settings.StubberOverheatDialogShown", false);

        MostRecentReceiptIsInvalid = kvs.GetBool("Settings.MostRecentReceiptIsInvalid", false);

        // Called with no default, so this list may be whatever the store returns for a missing
        // key.
        RewardedInvitedFBFriendID = kvs.GetStringList("Settings.RewardedInvitedFBFriendID");

        SeenTutorial_Zoom_3DTouch = kvs.GetBool("Settings.SeenTutZoom3DT", false);
        SeenTutorial_Zoom_Pencil = kvs.GetBool("Settings.SeenTutZoomPencil", false);
        SeenTutorial_Cannon_3DTouch = kvs.GetBool("Settings.SeenTutCannon3DT", false);
        SeenTutorial_Cannon_Pencil = kvs.GetBool("Settings.SeenTutCannonPencil", false);
        SeenTutorial_Cannon_TwoFingers = kvs.GetBool("Settings.SeenTutCannonFingers", false);

        string deviceID = GetDeviceIdStringForGraphicsSettings();
        // Graphics choices are keyed by the device name, so a restored save on another device
        // falls back to -1 instead of reusing settings for different hardware.
        UserFacingVisQualityLevel = kvs.GetInt("Settings.UsrVisQualLvl[" + deviceID + "]", -1); // Special default impossible value, in-code will use per-device scaling.
        UserFacingResolutionLevel = kvs.GetInt("Settings.UsrResLvl[" + deviceID + "]", -1); // Special default impossible value, in-code will use per-device scaling.
        UserFacingLimitTo30FPS = kvs.GetInt("Settings.UsrFPSLimit[" + deviceID + "]", -1); // Special default impossible value, in-code will use per-device scaling.

        BlockUsernamePasswordAuth = kvs.GetBool("Settings.BlockUsernamePasswordAuth", false);

        GPIDOnAccountUpgrade = kvs.GetString("Settings.GPIDONAccountUpgrade", string.Empty);
        

        // Adjust the real application level volumes to match the loaded values.
        PTMusic.SetMasterVolume(MusicVolume);
        PTAudio.SetMasterVolume(SfxVolume);
    }

    ////////////////////////////////////////

    public void Save(RenleRen kvs)
    {

        // Write music/sfx settings.
        kvs.SetFloat("Settings.MusicVolume", MusicVolume);
        // Save and Load must use identical key strings; renaming one side silently resets that
        // setting to its default.
        kvs.SetFloat("Settings.SFXVolume", SfxVolume);
        kvs.SetFloat("Settings.VOVolume", VOVolume);

        kvs.SetBool("Settings.FacebookLoginRewarded", FacebookLoginRewarded);
        kvs.SetBool("Settings.TwitterLoginDone", TwitterLoginDone);
        kvs.SetBool("Settings.ReceiveUpdates", ReceiveUpdates);

        kvs.SetInt("Settings.NewsIndexRead", NewsIndexRead);

        kvs.SetBool("Settings.CombatDamageTextEnabled", CombatDamageTextEnabled);

        kvs.SetBool("Settings.PlayerHasEverCheatedHardCurrency", PlayerHasEverCheatedHardCurrency);
        kvs.SetBool("Settings.PlayerHasEverCheatedSoftCurrency", PlayerHasEverCheatedSoftCurrency);
        kvs.SetBool("Settings.PlayerHasEverCheatedJailbreak", PlayerHasEverCheatedJailbreak);
        kvs.SetBool("Settings.PlayerHasEverCheatedReceiptValidation", PlayerHasEverCheatedReceiptValidation);

        kvs.SetBool("Settings.PlayerHasRatedGameBefore", PlayerHasRatedGameBefore);
        kvs.SetInt("Settings.PlayerDeclinedToRateGameCount", PlayerDeclinedToRateGameCount);
        kvs.SetBool("Settings.PlayerDeclinedToRateGameForever", PlayerDeclinedToRateGameForever);
        
        kvs.SetInt("Settings.MissionCompletedCountSinceLastReviewGameDialogPrompted", MissionCompletedCountSinceLastReviewGameDialogPrompted);

        kvs.SetBool("Settings.StubberOverheatDialogShown", StubberOverheatDialogShown);

        kvs.SetBool("Settings.MostRecentReceiptIsInvalid", MostRecentReceiptIsInvalid);

        kvs.SetStringList("Settings.RewardedInvitedFBFriendID", RewardedInvitedFBFriendID);

        kvs.SetBool("Settings.SeenTutZoom3DT", SeenTutorial_Zoom_3DTouch);
        kvs.SetBool("Settings.SeenTutZoomPencil", SeenTutorial_Zoom_Pencil);
        kvs.SetBool("Settings.SeenTutCannon3DT", SeenTutorial_Cannon_3DTouch);
        kvs.SetBool("Settings.SeenTutCannonPencil", SeenTutorial_Cannon_Pencil);
        kvs.SetBool("Settings.SeenTutCannonFingers", SeenTutorial_Cannon_TwoFingers);

        // This must match the ID built in Load, or graphics settings are written under a key that
        // is never read back.
        string deviceID = GetDeviceIdStringForGraphicsSettings();

        kvs.SetInt("Settings.UsrVisQualLvl[" + deviceID + "]", UserFacingVisQualityLevel);
        kvs.SetInt("Settings.UsrResLvl[" + deviceID + "]", UserFacingResolutionLevel);
        kvs.SetInt("Settings.UsrFPSLimit[" + deviceID + "]", UserFacingLimitTo30FPS);

        kvs.SetBool("Settings.BlockUsernamePasswordAuth", BlockUsernamePasswordAuth);

        kvs.SetString("Settings.GPIDONAccountUpgrade", GPIDOnAccountUpgrade);
    }

    private string GetDeviceIdStringForGraphicsSettings()
    {
        // Strips every character except letters, digits, spaces and underscores, so the name can't
        // break the bracketed key format.
        string removeInvalidCharsRegex = @"[^A-Za-z0-9 _]"; //Only include these characters.
        string deviceName = Regex.Replace(SystemInfo.deviceName, removeInvalidCharsRegex, string.Empty);

        return deviceName;
    }

    
    public int GetNumberOfNewNewsItems()
    {
        // Treats the list as ordered with the newest item first.
        NewsData newsData = (NewsData)PTXmlResources.Instance.Get("NewsData");

        int numValidNews = 0;
        if (newsData != null)
        {
            int totalNumberOfNews = newsData.NewsSceneList.Count;

            // Throws if the list is empty.
            int newestIndex = newsData.NewsSceneList[0].Index;
            int oldestIndex = newsData.NewsSceneList[totalNumberOfNews-1].Index;

            // A read index older than the newest item is moved to one below it, so at most the
            // items from newest onward count as unread.
            if (NewsIndexRead < newestIndex)
            {
                NewsIndexRead = newestIndex - 1;
            }

            // With NewsIndexRead = newest - 1, the result is oldest - newest + 1. For example,
            // indices 10 down to 12 give 3.
            numValidNews = oldestIndex - NewsIndexRead;
        }

        return numValidNews;
    }
}
