/*
 * Recommends the offerwall while the advertising layer reports it available. Selecting the card
 * displays the offerwall, increments the stored visit count and records a view event with the
 * updated visit and success counts.
 */
using UnityEngine;

//------------------------------------------------------------------------
public class RecommendedOfferwall : PTRecommendedActivityBase
{
    //----------------------------------------------------------------------------

    protected override void OnAboutToShow()
    {
    }

    //----------------------------------------------------------------------------

    protected override bool CheckWantsToBeShown()
    {
        if (!PTAdvertisingOfferwall.IsOfferwallAvailable())
        {
            return false;
        }

        return true;
    }

    //----------------------------------------------------------------------------

    public override void ActivitySelected()
    {
        PTAdvertisingOfferwall.DisplayOfferwall();

        GameData gameData = GameData.GetInstance();
        GameDataAdvertising advertisingData = gameData.GetAdvertisingData();
        // The count is incremented before it is read, so the event includes this visit; the first
        // visit reports 1.
        advertisingData.IncrementOfferwallVisitsCount();
        int offerwallVisitsCount = advertisingData.GetOfferwallVisitsCount();
        int offerwallSuccessCount = advertisingData.GetOfferwallSuccessCount();

        Analytics.GetCastedInstance().RecordEvent_OfferwallState(Analytics.EOfferwallType.View, "offerwall_recommended", 0, offerwallVisitsCount, offerwallSuccessCount);
    }
}
