/*
 * Shows a summary of the active periodic challenge and leaves the screen once that event ends.
 * Enter loads the challenge from game data and fills the title, tier bar, event icon and banner
 * art. Process checks each frame whether the challenge can still be entered. If it cannot, Process
 * goes back to the Home screen and sets a flag so that Exit resets the front-end knight to its
 * default location.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI screen for the event progression summary
/// </summary>
public class UIScreen_EventRewards : UIFrontEndScreen
{
    [SerializeField] private DrateLinMeshPro              m_title     = null;
    [SerializeField] private PeriodicChallengeRewardTierBar m_tierBar   = null;
    [SerializeField] private PTAutocroppedImage         m_bannerImage = null;
    [SerializeField] private Image                      m_eventIcon = null;

    private GameDataPeriodicChallengeBase           m_periodicChallengeData = null;
    private bool                                    m_bResetKnightOnExit    = false;

    //=========================================================================
    public UIScreen_EventRewards()
        : base()
    { }
    public override void Enter()
    {
        base.Enter();

        // The result is used below without a null check, so an active challenge must exist when
        // this screen is entered.
        m_periodicChallengeData     = GameData.GetInstance().GetActivePeriodicChallenge();

        m_tierBar.Init(m_periodicChallengeData, true);

        m_title.text =  m_periodicChallengeData.GetFormattedEventName();

        m_eventIcon.sprite          = UIEventIcons.GetInstance().GetSpriteFromRef(m_periodicChallengeData.GetChallengeData().m_ChallengeDef.ChallengeImage);

        ChapterArtResource artResource = UIChapterArt.GetInstance().GetChapterArtResource_ForPerChallenge(m_periodicChallengeData.GetChallengeData().m_ChallengeState.Environment);

        // When no chapter art matches the challenge's environment, no banner is loaded and the
        // image keeps what it held.
        if (artResource != null)
        {
            m_bannerImage.LoadAndAssignResource(artResource.ResourceName, artResource.AtlasMode, artResource.ImageAlignV_PeriodicChallenge);
        }
    }

    public override void Exit()
    {
        base.Exit();

        if (m_bResetKnightOnExit)
        {
            // The flag is cleared first, so a later visit that exits normally does not reset the
            // knight again.
            m_bResetKnightOnExit = false;

            FrontEnd.GetInstance().SetupKnight(FEKnightLocation.Default, null, true);
        }
    }

    public override void Process(float fTimeStep)
    {
        base.Process(fTimeStep);

        if (CheckEventIsStillActive() == false)
        {
            // The knight reset is left to Exit rather than done here, so it happens only once the
            // screen is actually left.
            m_bResetKnightOnExit = true;
            UIActions.GetInstance().GoBackToScreen("Home");
        }
    }

    /// <summary>
    /// Checks to see if the currently elected event is still active.  This should be checked on each Process loop.
    /// </summary>
    private bool CheckEventIsStillActive()
    {
        if (m_periodicChallengeData.IsChallengeEnterable())
        {
            return true;
        }

        return false;
    }
}
