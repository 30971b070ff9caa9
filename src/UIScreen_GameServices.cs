/*
 * Front-end screen that registers LoginCallback with the login interface on Enter. On the first
 * successful login, it grants a one-off hard-currency reward, queues a message dialog and saves.
 * It can also queue a network services error dialog when one is assigned.
 */
using UnityEngine;

public class UIScreen_GameServices : UIFrontEndScreen
{
    [SerializeField] private PTUIDialogDefinition m_networkServiceErrorDialogDef;
    [SerializeField] private PTUIDialogDefinition m_facebookRewardDialogDef;

    public UIScreen_GameServices()
    {

    } // c'tor

    public void LoginCallback(bool bSuccess, bool isFirstLogin)
    {
        // The settings flag limits the reward to the first successful login.
        if (bSuccess && GameData.GetInstance().GetSettings().FacebookLoginRewarded == false)
        {
            // Uses H when it is positive and falls back to S otherwise.
            int currencyValue = CoreValues.Get().FBR.H > 0 ? CoreValues.Get().FBR.H : CoreValues.Get().FBR.S;
            
            PTUIDialogBase listedDialog = PTUIDialogManager.GetListedDialog("UIDialog_CurrencyMessage");
            UIDialog_CurrencyMessage currencyMessageDialog = listedDialog as UIDialog_CurrencyMessage;
            m_facebookRewardDialogDef.SetDialog(currencyMessageDialog);
            m_facebookRewardDialogDef.SetExtendedMessage(GameText.GetCurrencyString("STRDLG_FACEBOOK_REWARD_MSG", ECurrencyType.Hard, currencyValue));
            
            PTUIDialogManager.QueueDialog(m_facebookRewardDialogDef);

            // Setting the flag, adding the currency and requesting a save together keep the reward
            // from being granted twice.
            GameData.GetInstance().GetSettings().FacebookLoginRewarded = true;
            GameData.GetInstance().GetPlayerData().AddCurrency(currencyValue, ECurrencyType.Hard);
            GameData.GetInstance().RequestSaveGame();
        }
    }
	
    public override void Enter()
    {
        // Assignment replaces any callback set earlier, so only this handler receives login
        // results afterwards.
        PTFacebookInterface.GetInstance().LoginCallback = LoginCallback;
        base.Enter();
	} // Enter

    public void TriggerNetworkServicesErrorDialog()
    {
        if (m_networkServiceErrorDialogDef != null)
        {
            PTUIDialogManager.QueueDialog(m_networkServiceErrorDialogDef);
        }
    }
} // UIScreen_GameServices
