/*
 * Tracks whether the player has rated the game or declined, mirroring flags kept in GameData
 * settings. A lazily created singleton loads those flags once. Each user action updates the
 * matching setting and requests a save. ShowRatingDialog queues the review dialog with a blurred
 * background after an optional delay.
 */
using Prime31;
using UnityEngine;


public class PTRating
{
    private static PTRating m_instance = null;

    private bool m_userHasRated = false;
    private int m_userHasRefusedToRateCount = 0;

    public PTRating ()
	{
	}
	
	public static PTRating GetInstance()
	{
			if (m_instance == null)
			{
				m_instance = new PTRating();
				m_instance.Init();
			}
			
			return m_instance;
	}

    private void Init()
    {
		m_userHasRated = GameData.GetInstance().GetSettings().PlayerHasRatedGameBefore;
		m_userHasRefusedToRateCount = GameData.GetInstance().GetSettings().PlayerDeclinedToRateGameCount;
    }

    public bool HasUserRatedBefore()
    {
        return m_userHasRated;
    }
    
    public static void ShowRatingDialog(float delay = 0)
	{
		PTUIDialogBase dialog = PTUIDialogManager.GetListedDialog("UIDialog_ReviewGame");
		
		PTUIDialogManager.QueueDialog(dialog, PTUIDialogManager.BackgroundMode.Blur, delay);
	}
	
    public void GoToAppStorePageToRate()
    {
        // Marks and saves the rated flag before opening the Play Store review page.
        SetUserHasRated();
		EtceteraAndroid.openReviewPageInPlayStore(false);
    }

    private void SetUserHasRated()
    {
        m_userHasRated = true;
        GameData.GetInstance().GetSettings().PlayerHasRatedGameBefore = true;
        GameData.GetInstance().RequestSaveGame();
    }

    public void OnUserDeclinedToRate()
    {
        // Each decline raises the count and resets the count of missions completed since the last
        // prompt to 0.
        m_userHasRefusedToRateCount++;
        GameData.GetInstance().GetSettings().PlayerDeclinedToRateGameCount = m_userHasRefusedToRateCount;
        GameData.GetInstance().GetSettings().MissionCompletedCountSinceLastReviewGameDialogPrompted = 0;
        GameData.GetInstance().RequestSaveGame();
    }

    public void OnUserDeclinedToRateForever()
    {
        GameData.GetInstance().GetSettings().PlayerDeclinedToRateGameForever = true;
        GameData.GetInstance().RequestSaveGame();
    }
}
