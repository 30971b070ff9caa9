/// <summary>
/// Decides from the player's save whether the player has cheated. A currency balance that does not
/// match the game's own record of what was earned and spent was edited outside the game; such a
/// verdict is kept in the settings (PlayerHasEverCheated...), as are the jailbreak and receipt
/// verdicts. The severity is 1 for a cheater, else 0.
/// </summary>
public class CheatDetectionUtil
{
	private static CheatDetectionUtil s_instance = null;

	public static CheatDetectionUtil GetInstance()
	{
		if (s_instance == null)
		{
			s_instance = new CheatDetectionUtil();
		}
		return s_instance;
	}

	public bool IsPlayerAHardCurrencyCheater(out int banSeverity)
	{
		GameDataSettings settings = GameData.GetInstance().GetSettings();
		if (!GameData.GetInstance().GetPlayerData().IsCurrencyBalanceConsistent(ECurrencyType.Hard))
		{
			settings.PlayerHasEverCheatedHardCurrency = true;
		}
		return Verdict(settings.PlayerHasEverCheatedHardCurrency, out banSeverity);
	}

	public bool IsPlayerASoftCurrencyCheater(out int banSeverity)
	{
		GameDataSettings settings = GameData.GetInstance().GetSettings();
		if (!GameData.GetInstance().GetPlayerData().IsCurrencyBalanceConsistent(ECurrencyType.Soft))
		{
			settings.PlayerHasEverCheatedSoftCurrency = true;
		}
		return Verdict(settings.PlayerHasEverCheatedSoftCurrency, out banSeverity);
	}

	public bool IsPlayerAJailbreakCheater(out int banSeverity)
	{
		return Verdict(GameData.GetInstance().GetSettings().PlayerHasEverCheatedJailbreak, out banSeverity);
	}

	/// <summary>
	/// An invalid receipt for the latest purchase makes the player a receipt cheater for good.
	/// </summary>
	public bool IsPlayerAReceiptValidationCheater(out int banSeverity)
	{
		GameDataSettings settings = GameData.GetInstance().GetSettings();
		if (settings.MostRecentReceiptIsInvalid)
		{
			settings.PlayerHasEverCheatedReceiptValidation = true;
		}
		return Verdict(settings.PlayerHasEverCheatedReceiptValidation, out banSeverity);
	}

	private static bool Verdict(bool isCheater, out int banSeverity)
	{
		banSeverity = isCheater ? 1 : 0;
		return isCheater;
	}
}
