using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

//  A dialog box shown when rewards are waiting to be handed out.
//  Displays a header and a body telling the player how many rewards there are,
//  with the rewards themselves shown on a sub panel.
public class UIDialog_GenericRewardsPending : PTUIDialogBase
{
    //  A list of rewards for distribution upon closure of the dialog
    List<RewardInstance>    m_rewardInstanceList =   null;

    //  An sub dialog responsible for much of the visuals for server rewards
    [SerializeField]    ServerRewardSubDialogPanel m_serverRewardSubDialogPanel =   null;

    //  Create the header and body text and hand them to the sub panel
    public void SetUp(  List< RewardInstance > rewardInstances, 
                        string localisedStringID = "STR_GENERIC_REWARD_BODY",
                        Sprite imgSprite = null)
    {
        //  Store references to our rewards so we can Award() them later
        m_rewardInstanceList =  rewardInstances;

        //  Get visual content from all incoming rewards and pin it on the sub panel
        string      rewardHeader =      string.Empty;
        List<string>  rewardBodyList =    null;
        
        //  We want to tell the player how many rewards there are
        //  The body text has its '{0}' replaced with the reward count
        rewardHeader =      GameText.Get("STR_GENERIC_REWARD_HEADER");
        // Tokens are replaced before formatting, so the "{0}" placeholder must survive
        // ReplaceTokens.
        string rewardString = GameText.ReplaceTokens( GameText.Get(localisedStringID) );
        // Fills the first placeholder with the reward count, so three rewards in a body of "You
        // have {0} rewards" gives "You have 3 rewards". A null list throws here, and a body with a
        // "{1}" token throws a FormatException.
        rewardString =      string.Format ( rewardString, m_rewardInstanceList.Count  );
        rewardBodyList =    new List< string >();
        rewardBodyList.Add( rewardString );


        m_serverRewardSubDialogPanel.Setup(m_rewardInstanceList, rewardHeader, rewardBodyList, imgSprite );
    }

    //  Button handeler to award all the rewards in the list
    public void OnPressedAcceptReward()
    {
        // Rewards are granted in list order, all as the Bonus crate type, and each is awarded
        // again if this handler runs more than once.
        foreach(RewardInstance r in m_rewardInstanceList)
        {
            r.Award( ItemCrateType.Bonus );
        }
        // The dialog closes only after every reward has been awarded, so an exception from Award()
        // leaves it open.
        Close();
        
        //  Return to the home screen
        UIScreen_OpenSalvage.GetInstance().EnterSalvageScreen("Home");
    }

}
