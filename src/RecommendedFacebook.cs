/*
 * Drives a recommended-activity card that prompts either a Facebook login or friend invites,
 * depending on whether the player is logged in. OnAboutToShow picks the action and reward text,
 * and CalculatePriority swaps in m_PriorityIfLoggedIn once the player is logged in.
 * CheckWantsToBeShown requires the home Facebook button feature to be unlocked and an internet
 * connection. Selecting the card starts an invite or login flow, then asks the holder to
 * re-evaluate and transition at once.
 */
using UnityEngine;

//------------------------------------------------------------------------
public class RecommendedFacebook : PTRecommendedActivityBase
{
    [Header("Facebook UI")]
    [SerializeField] private DrateLinMeshPro m_TextAction;
    [SerializeField] private DrateLinMeshPro m_TextReward;

    [Header("Facebook Priority Modifier")]
    [SerializeField] private int m_PriorityIfLoggedIn = 50;

    //----------------------------------------------------------------------------

    protected override void OnAboutToShow()
    {
        int numFriendsRecvingRewards = 0;
        if (GameData.GetInstance().GetSettings().RewardedInvitedFBFriendID != null)
        {
            numFriendsRecvingRewards = GameData.GetInstance().GetSettings().RewardedInvitedFBFriendID.Count;
        }
        // True while the number of rewarded invited friends is at most the configured maximum, and
        // a null list counts as zero. For example, with a maximum of 10 and 3 rewarded friends,
        // the per-friend gold text is shown.
        bool canGetFBInviteGold = (numFriendsRecvingRewards <= CoreValues.Get().SocialValues.MaxRewardedFBInvite);

        if (PTFacebook.IsLoggedIn())
        {
            m_TextAction.text = GameText.Get("STR_FB_INVITE_FRIENDS");

            if (canGetFBInviteGold == true)
            {
                m_TextReward.text = string.Format(GameText.Get("STR_FB_EARN_X_GOLD_PER_FRIEND"), CoreValues.Get().SocialValues.HardCurrencyPerRewardedFBInvite);
            }
            else
            {
                m_TextReward.text = GameText.Get("STR_FB_INVITE_FRIENDS");
            }
        
        } 
        else 
        {
            m_TextAction.text = GameText.Get("STR_FBCONNECT");

            GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
            // When the player is not logged in, the one-off login incentive takes precedence over
            // the per-friend invite text until the player has received it.
            if (playerData.GetHasRecievedFacebookIncentive() == false)
            {
                m_TextReward.text = GameText.GetCurrencyString(ECurrencyType.Hard, CoreValues.Get().FacebookIncentiveHardCurrency);
            }
            else if (canGetFBInviteGold == true)
            {
                m_TextReward.text = string.Format(GameText.Get("STR_FB_EARN_X_GOLD_PER_FRIEND"), CoreValues.Get().SocialValues.HardCurrencyPerRewardedFBInvite);
            }
            else
            {
                m_TextReward.text = GameText.Get("STR_FB_INVITE_FRIENDS");
            }
        }
    }

    //----------------------------------------------------------------------------

    public override void CalculatePriority()
    {
        if ( PTFacebook.IsLoggedIn() )
        {
            // Only the login state changes the priority, and it is re-read on every call, so the
            // priority follows logins and logouts.
            m_CurrentPriority = m_PriorityIfLoggedIn;
        }
        else
        {
            m_CurrentPriority = m_StandardPriority;
        }
    }

    //----------------------------------------------------------------------------

    protected override bool CheckWantsToBeShown()
    {
        //Check Home Unlocked
        if (!GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.HomeFacebookButton))
        {
            return false;
        }

        //Check Internet
        if (!PTInternet.IsConnected())
        {
            return false;
        }

        return true;
    }

    //----------------------------------------------------------------------------

    public override void ActivitySelected()
    {
        Debug.Log("Facebook Recommended Activity Selected");

        // Without a connection no flow starts, but the holder is still told to re-evaluate below.
        if (PTInternet.IsConnected())
        {
            if (PTFacebook.IsLoggedIn())
            {
                PTFacebook.InviteFriends();
            }
            else
            {
                UIActions_GameServices.GetInstance().ConfigureFacebookLogin();
            }
        }

        // Runs whether or not a flow started, so the cards are re-evaluated after every selection.
        m_ActivityHolder.ReEvaluateActivitiesAndTransitionNow();
    }

    //----------------------------------------------------------------------------

    public override string GetAnalyticsName()
    {
        // The suffix separates logged-in and logged-out selections in analytics, for example
        // "Facebook(LoggedIn)".
        return "Facebook" + (PTFacebook.IsLoggedIn() ? "(LoggedIn)" : "(NotLoggedIn)");
    }
}
