/*
 * Builds the tooltip text for a periodic challenge or multiplayer button that cannot be used.
 * SetUpPositionAndText works out a reason from the feature unlock state, the backend login and the
 * backend activation status, stores it in m_reason, and shows the matching localized string. The
 * serialized m_unavailableForProgressType chooses which feature's unlock is checked and which
 * wording of the progress and reward messages is used.
 */
using UnityEngine;

public class UIPeriodicChallengeButtonToolTip : PTUIToolTip
{
    private enum PCTooltipUnavailableForProgressMsg
    {
        Events,
        Multiplayer,
    }

    // Determines if the icon was unavailable due to being locked out or no connection.
    private enum EPCUnavailableReason
	{
		Disconnected,
		ProcessingReward,	// An ongoing Challenge has recently ended and its rewards are currently in process, so you cannot start another one.
		BlockedByProgress,
		Cheater_Currency,
		Cheater_Jailbreak,
		Cheater_ReceiptValidation,
		Maintenance,
		Version,
		Default,
	}

	/// <summary>
	/// Events checks the daily challenge feature, and Multiplayer checks the multiplayer feature.
	/// </summary>
	[SerializeField] private PCTooltipUnavailableForProgressMsg m_unavailableForProgressType;

    // used to determine if the tooltip needs to be updated between open and close events.
    private EPCUnavailableReason m_reason = EPCUnavailableReason.Default;

    public override bool SetUpPositionAndText()
	{	
        m_reason = GetPCUnavailableReason();
		m_text.text = GameText.Get(GetUnavailableTextID(m_reason));

		return true;
	}

    private EPCUnavailableReason GetPCUnavailableReason()
    {
        EPCUnavailableReason reason = EPCUnavailableReason.Default;

        // Only the disconnected check below uses this.
        bool isLockedOut = BackEnd.GetInstance().IsGameSparksLockedOut();

        bool isFeatureUnlocked = GameData.GetInstance().IsFeatureUnlocked(m_unavailableForProgressType == PCTooltipUnavailableForProgressMsg.Multiplayer ? GameData.FeatureAccess.Multiplayer : GameData.FeatureAccess.DailyChallenge);

        // The checks run in priority order: a locked feature outranks every network or activation
        // state, and after that the first matching activation status decides the reason.
        if (!isFeatureUnlocked)
        {
            reason = EPCUnavailableReason.BlockedByProgress;
        }
        else if (!isLockedOut && !BackEnd.GetInstance().IsGameSparksLoggedIn)
        {
            // Counts as disconnected only when the player is neither logged in nor locked out; a
            // locked-out player falls through to the activation status checks.
            reason = EPCUnavailableReason.Disconnected;
        }
        else if (GSManager.ActivationStatus == GameSparksActivationStatus.Blocked_FromCurrencyCheating)
        {
            reason = EPCUnavailableReason.Cheater_Currency;
        }
        else if (GSManager.ActivationStatus == GameSparksActivationStatus.Blocked_FromJailBreakCheating)
        {
            reason = EPCUnavailableReason.Cheater_Jailbreak;
        }
        else if (GSManager.ActivationStatus == GameSparksActivationStatus.Blocked_FromReceiptValidationCheating)
        {
            reason = EPCUnavailableReason.Cheater_ReceiptValidation;
        }
        else if (GSManager.ActivationStatus == GameSparksActivationStatus.Blocked_ServerMaintenance)
        {
            reason = EPCUnavailableReason.Maintenance;
        }
        else if (GSManager.ActivationStatus == GameSparksActivationStatus.Blocked_ClientTooOld)
        {
            reason = EPCUnavailableReason.Version;
        }
        else if (GSManager.ActivationStatus == GameSparksActivationStatus.Blocked_FromUsingCachedServerSettings)
        {
            // Running on cached server settings is shown as a disconnect, not as a message of its
            // own.
            reason = EPCUnavailableReason.Disconnected;
        }
        else
        {
            // If no reason matched, the generic network message is shown.
            reason = EPCUnavailableReason.Default;
        }
        
        return reason;
    }
	
    private string GetUnavailableTextID(EPCUnavailableReason reason)
    {
        string sTextID = string.Empty;

        switch (reason)
        {
            case EPCUnavailableReason.Disconnected:
                sTextID = "STR_TOOLTIP_PC_DISCONNECTED";
                break;
            case EPCUnavailableReason.ProcessingReward:
                // The message type picks between the events wording and the multiplayer wording of
                // the same reason.
                if (m_unavailableForProgressType == PCTooltipUnavailableForProgressMsg.Events)
                {
                    sTextID = "STR_TOOLTIP_PC_PROCESSING_REWARDS";
                }
                else if (m_unavailableForProgressType == PCTooltipUnavailableForProgressMsg.Multiplayer)
                {
                    sTextID = "STR_TOOLTIP_MP_PROCESSING_REWARDS";
                }
                break;
            case EPCUnavailableReason.BlockedByProgress:
                if (m_unavailableForProgressType == PCTooltipUnavailableForProgressMsg.Events)
                {
                    sTextID = "STR_TOOLTIP_PC_BLOCKED_PROGRESS";
                }
                else if (m_unavailableForProgressType == PCTooltipUnavailableForProgressMsg.Multiplayer)
                {
                    sTextID = "STR_TOOLTIP_MP_BLOCKED_PROGRESS";
                }
                break;
            case EPCUnavailableReason.Cheater_Currency:
                sTextID = "STR_TOOLTIP_PC_CHEATER_CURRENCY";
                break;
            case EPCUnavailableReason.Cheater_Jailbreak:
                sTextID = "STR_TOOLTIP_PC_CHEATER_JAILBREAK";
                break;
            case EPCUnavailableReason.Cheater_ReceiptValidation:
                sTextID = "STR_TOOLTIP_PC_CHEATER_RECEIPTVALIDATION";
                break;
            case EPCUnavailableReason.Version:
                sTextID = "STR_TOOLTIP_PC_VERSION";
                break;
            case EPCUnavailableReason.Maintenance:
                sTextID = "STR_TOOLTIP_PC_MAINTENANCE";
                break;
            // Default and any value not listed both fall back to the generic network problem
            // string.
            case EPCUnavailableReason.Default:
                sTextID = "STRDLG_NETWORKPROBLEM_GENERIC";
                break;
            default:
                sTextID = "STRDLG_NETWORKPROBLEM_GENERIC";
                break;
        }

        return sTextID;
    }

}
