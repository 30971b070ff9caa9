/// <summary>
/// Enum for whether the back end is active or why it is blocked. Unset is the default value, 0.
/// Each Blocked_ member names a different cause, such as server settings, maintenance or cheating
/// checks.
/// </summary>
public enum GameSparksActivationStatus
{
	Unset,
	Active,
	Blocked_FromServerSettings,
	Blocked_InvalidVersionOrNoServerSettings,
	Blocked_ServerMaintenance,
	Blocked_ClientTooOld,
	Blocked_FromProgress,
	Blocked_FromCurrencyCheating,
	Blocked_FromJailBreakCheating,
	Blocked_FromReceiptValidationCheating,
	Blocked_ByNewerServerSettingsVersion,
	Blocked_FromBeingBanned,
	Blocked_FromUsingCachedServerSettings
}
