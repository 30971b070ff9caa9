/*
 * Front-end screen for the photo competition. It sets the front end's competition flag before
 * moving to the Customise screen, and it queues one of two info dialogs on request.
 */
using UnityEngine;

public class UIScreen_GWPhotoComp : UIFrontEndScreen
{
    public UIScreen_GWPhotoComp()
    {

    } // c'tor

    public void GotoCustomisationScreenInCompetitionMode()
    {
        // Set before the screen change, so the flag is already in place when Customise is entered.
        FrontEnd.GetInstance().IsInPhotoCompetitionFlow = true;

        UIActions.GetInstance().GoToScreen("Customise");        
    } // GotoCustomisationScreenInCompetitionMode

    public void ShowMoreInfo()
    {
        PTUIDialogManager.QueueDialog(PTUIDialogManager.GetListedDialog("UIDialog_PhotoCompetitionInfo"));
    }

    public void ShowMoreInfoAR()
    {
        PTUIDialogManager.QueueDialog(PTUIDialogManager.GetListedDialog("UIDialog_PhotoCompetitionInfoAR"));
    }

    public override void Enter()
    {
        base.Enter();
    } // Enter
} // UIScreen_GWPhotoComp
