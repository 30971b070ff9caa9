/*
 * Fills a special mission dialog from a challenge: a title, a description, a fixed image, and
 * either the bonus reward or a group showing that the reward is gone, chosen by whether the bonus
 * item has been looted.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UIDialog_SpecialMission : PTUIDefaultDialog
{
    [SerializeField] private TextMeshProUGUI    m_missionTitle;
    [SerializeField] private TextMeshProUGUI    m_missionDescription;
    [SerializeField] private RawImage           m_missionPic;

    [SerializeField] private UIRewardView       m_rewardView;
    [SerializeField] private GameObject         m_rewardAvailableGroup;
    [SerializeField] private GameObject         m_rewardUnavailableGroup;

    /// <summary>
    /// m_message is nulled so the base dialog carries no message of its own; the picture is always
    /// the same resource, whatever the challenge.
    /// </summary>
    public void SetUp( GameDataChallenge chal )
    {
        // Lets get all the mission info and display it based on inputed challenge
        m_message = null;

        // Images
        m_missionPic.texture = (Texture)( Resources.Load( "SpecialMission_Overkill" ) as Texture2D );

        // Title
        m_missionTitle.text = GameText.Get( chal.GetLevel().GetName() );

        // Description
        m_missionDescription.text = GameText.ReplaceTokens( GameText.Get( chal.GetLevel().GetDescription() ) );

        // If the item was alredy looted show the lose visual for it
        bool rewardAvailable = chal.GetBonusItemLootedCount() == 0;
        // Any loot count above zero hides the reward view and shows the unavailable group; button
        // B is highlighted only while the reward can still be won.
        if ( rewardAvailable == true )
        {
            // Display possible reward
            m_rewardView.gameObject.SetActive( true );
            
            m_rewardView.ShowReward( chal.GetBonusItem() );
            m_rewardAvailableGroup.SetActive( true );
            m_rewardUnavailableGroup.SetActive( false );
        }
        else
        {
            m_rewardView.gameObject.SetActive( false );
            
            m_rewardAvailableGroup.SetActive( false );
            m_rewardUnavailableGroup.SetActive( true );
        }
        
        // Mark descriptive buttons
        m_buttonB.GetComponent<UINavButton>().SetHighlighted( rewardAvailable );
    }

    /// <summary>
    /// An empty override, so the inherited message update does nothing here; SetUp writes the text
    /// fields directly.
    /// </summary>
    public override void UpdateMessage()
    {
    }
}
