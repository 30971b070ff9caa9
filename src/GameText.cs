using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The game's text: entries of the main text block (TextBlock_Main_&lt;language&gt;, read through
/// DrateLin) and the formatting of currencies, gear scores, times and colours built from them.
/// Icons are TextMesh Pro sprite tags and colours are TextMesh Pro colour tags.
/// </summary>
public static class GameText
{
	private const string k_mainBlock = "TextBlock_Main";

	/// <summary>
	/// The languages whose text blocks ship with the game; the first is the default.
	/// </summary>
	private static readonly PTLanguage[] s_supportedLanguages = { PTLanguage.en_GB };

	private const string k_gearScoreIcon = "<sprite=8>";
	private const string k_softCurrencyIcon = "<sprite name=\"Ore\">";
	private const string k_hardCurrencyIcon = "<sprite name=\"Gold\">";
	private const string k_valourMedalIcon = "<sprite name=\"ValourMedal\">";

	private const string k_offWhiteColor = "<#f0ebe1>";
	private const string k_softCurrencyColor = "<#7fd4ff>";
	private const string k_hardCurrencyColor = "<#ffd200>";
	private const string k_valourMedalColor = "<#ff8a3d>";
	private const string k_vipColor = "<#c89bff>";

	/// <summary>
	/// Tokens that text entries may hold, and what ReplaceTokens puts in their place.
	/// </summary>
	private const string k_knightNameToken = "[KNIGHTNAME]";
	private static readonly string[,] s_iconTokens =
	{
		{ "[ORE]", k_softCurrencyIcon },
		{ "[GOLD]", k_hardCurrencyIcon },
		{ "[VALOURMEDAL]", k_valourMedalIcon },
		{ "[GEARSCORE]", k_gearScoreIcon },
	};

	private static bool s_languagesInitialised = false;

	/// <summary>
	/// Lets DrateLin's token users (PTUICustomLayout) replace tokens as GameText does.
	/// </summary>
	private class TokenReplacer : PTIStringTokenReplacer
	{
		public string ReplaceTokens(string str)
		{
			return GameText.ReplaceTokens(str);
		}
	}

	/// <summary>
	/// Picks the language from the device and registers the main text block in it.
	/// </summary>
	public static void Initialise()
	{
		if (!s_languagesInitialised)
		{
			s_languagesInitialised = true;
			PTLanguages.Initialise(new List<PTLanguage>(s_supportedLanguages));
			PTUICustomLayout.RegisterTokenReplacer(new TokenReplacer());
		}

		if (!DrateLin.IsBlockRegistered(k_mainBlock))
		{
			DrateLin.LoadAndRegisterBlock(k_mainBlock);
		}
	}

	/// <summary>
	/// The main block's entry for stringID ("[MISSING!]" when there is none). With
	/// useInputMethodVariants the entry for the input method in use is preferred.
	/// </summary>
	public static string Get(string stringID, bool useInputMethodVariants = false)
	{
		return DrateLin.Get(k_mainBlock, stringID, useInputMethodVariants);
	}

	/// <summary>
	/// The entry with args put in its "{0}", "{1}", ...
	/// </summary>
	public static string Get(string stringID, bool useInputMethodVariants, params object[] args)
	{
		return string.Format(Get(stringID, useInputMethodVariants), args);
	}

	/// <summary>
	/// Replaces [KNIGHTNAME] with the player's knight name and the icon tokens [ORE], [GOLD],
	/// [VALOURMEDAL] and [GEARSCORE] with their icons. Text without tokens comes back unchanged.
	/// </summary>
	public static string ReplaceTokens(string text)
	{
		if (string.IsNullOrEmpty(text) || text.IndexOf('[') < 0)
		{
			return text;
		}

		for (int i = 0; i < s_iconTokens.GetLength(0); i++)
		{
			text = text.Replace(s_iconTokens[i, 0], s_iconTokens[i, 1]);
		}

		if (text.Contains(k_knightNameToken) && GameData.IsInitialised())
		{
			text = text.Replace(k_knightNameToken, GameData.GetInstance().GetPlayerData().GetKnightName());
		}

		return text;
	}

	// ---------------------------------------------------------------- currencies

	/// <summary>
	/// The currency's icon followed by the amount, e.g. a gold icon and "1,250".
	/// </summary>
	public static string GetCurrencyString(ECurrencyType currencyType, int amount)
	{
		return GetCurrencyIcon(currencyType) + FormatAmount(amount);
	}

	/// <summary>
	/// The entry stringID with the currency string put in its "{0}".
	/// </summary>
	public static string GetCurrencyString(string stringID, ECurrencyType currencyType, int amount)
	{
		return string.Format(Get(stringID), GetCurrencyString(currencyType, amount));
	}

	/// <summary>
	/// The amount in the currency's colour, without its icon.
	/// </summary>
	public static string GetCurrencyStringWithoutIcon(ECurrencyType currencyType, int amount)
	{
		return GetCurrencyColorString(currencyType) + FormatAmount(amount);
	}

	/// <summary>
	/// Gold then ore, each with its icon, leaving out an amount of 0 (both 0 shows ore 0).
	/// </summary>
	public static string GetDualCurrencyString(int hardCurrency, int softCurrency)
	{
		if (hardCurrency != 0 && softCurrency != 0)
		{
			return GetCurrencyString(ECurrencyType.Hard, hardCurrency) + " " + GetCurrencyString(ECurrencyType.Soft, softCurrency);
		}

		if (hardCurrency != 0)
		{
			return GetCurrencyString(ECurrencyType.Hard, hardCurrency);
		}

		return GetCurrencyString(ECurrencyType.Soft, softCurrency);
	}

	public static string GetCurrencyName(ECurrencyType currencyType)
	{
		return Get("STR_CURRENCY_" + currencyType.ToString().ToUpper());
	}

	public static string GetGearScoreString(int gearScore)
	{
		return k_gearScoreIcon + gearScore;
	}

	// ---------------------------------------------------------------- colours

	public static string GetOffWhiteColor()
	{
		return k_offWhiteColor;
	}

	public static string GetHardCurrencyColorString()
	{
		return k_hardCurrencyColor;
	}

	public static string GetSoftCurrencyColorString()
	{
		return k_softCurrencyColor;
	}

	public static string GetVIPColorString()
	{
		return k_vipColor;
	}

	/// <summary>
	/// The colour as a TextMesh Pro colour tag, e.g. "&lt;#ff8000&gt;"; alpha is left out.
	/// </summary>
	public static string GetTMProColorTag(Color col)
	{
		return string.Format("<#{0:x2}{1:x2}{2:x2}>", ToByte(col.r), ToByte(col.g), ToByte(col.b));
	}

	// ---------------------------------------------------------------- times

	public static string GetDays(int days)
	{
		if (days == 1)
		{
			return Get("STR_TIME_1_DAY");
		}

		return string.Format(Get("STR_TIME_X_DAYS"), days);
	}

	/// <summary>
	/// "hh:mm:ss" style, as the entry STR_TIME_HMS lays it out.
	/// </summary>
	public static string GetHoursMinsSecs(int hours, int minutes, int seconds)
	{
		return string.Format(Get("STR_TIME_HMS"), hours, minutes, seconds);
	}

	/// <summary>
	/// Whole hours, so a span over a day shows e.g. "30:00:00".
	/// </summary>
	public static string GetHoursMinsSecs(TimeSpan span)
	{
		if (span < TimeSpan.Zero)
		{
			span = TimeSpan.Zero;
		}

		return GetHoursMinsSecs((int)span.TotalHours, span.Minutes, span.Seconds);
	}

	/// <summary>
	/// The units that are not 0, largest first, e.g. "1d 2h 5s" or "1m 30s"; "0s" for no time.
	/// </summary>
	public static string GetDaysHoursMinsSecs(TimeSpan span)
	{
		StringBuilder text = new StringBuilder();
		if (span > TimeSpan.Zero)
		{
			AppendTimeUnit(text, "STR_TIME_D", span.Days);
			AppendTimeUnit(text, "STR_TIME_H", span.Hours);
			AppendTimeUnit(text, "STR_TIME_M", span.Minutes);
			AppendTimeUnit(text, "STR_TIME_S", span.Seconds);
		}

		if (text.Length == 0)
		{
			AppendTimeUnit(text, "STR_TIME_S", 0, true);
		}

		return text.ToString();
	}

	// ---------------------------------------------------------------- numbers and chances

	/// <summary>
	/// 1 to 3999 in Roman numerals (4 is "IV"); empty for anything else.
	/// </summary>
	public static string RomanNumerals(int number)
	{
		int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
		string[] numerals = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };

		StringBuilder text = new StringBuilder();
		if (number > 0 && number < 4000)
		{
			for (int i = 0; i < values.Length; i++)
			{
				while (number >= values[i])
				{
					text.Append(numerals[i]);
					number -= values[i];
				}
			}
		}

		return text.ToString();
	}

	/// <summary>
	/// A word for a chance given in percent: very low below 10, low below 25, medium below 50, high
	/// below 75, very high from 75.
	/// </summary>
	public static string GetChanceString(float percentage)
	{
		if (percentage < 10f)
		{
			return Get("STR_CHANCE_VERY_LOW");
		}
		if (percentage < 25f)
		{
			return Get("STR_CHANCE_LOW");
		}
		if (percentage < 50f)
		{
			return Get("STR_CHANCE_MEDIUM");
		}
		if (percentage < 75f)
		{
			return Get("STR_CHANCE_HIGH");
		}
		return Get("STR_CHANCE_VERY_HIGH");
	}

	/// <summary>
	/// How likely a reward is, as the percentage it is given in.
	/// </summary>
	public static string GetRarityString(float percentage)
	{
		return string.Format(Get("STR_RARITY_PERCENTAGE"), percentage);
	}

	/// <summary>
	/// One or two lines describing a reward: what it is and how much of it.
	/// </summary>
	public static string GetTooltipRewardString(RewardInstance reward)
	{
		RewardInstanceData data = reward.GetInstanceData();

		RewardInstanceDataCurrency currency = data as RewardInstanceDataCurrency;
		if (currency != null)
		{
			return GetCurrencyName(currency.m_curType) + "\n" + GetCurrencyString(currency.m_curType, currency.m_count);
		}

		RewardInstanceDataItem item = data as RewardInstanceDataItem;
		if (item != null)
		{
			return GetTMProColorTag(InventoryItem.GetQualityColor(item.m_quality)) + Get(item.m_nameStringID) + "</color>\n" + GetGearScoreString(item.m_gearScore);
		}

		RewardInstanceDataConsumable consumable = data as RewardInstanceDataConsumable;
		if (consumable != null)
		{
			string name = Get(GameData.GetInstance().GetConsumables().Get(consumable.m_consumable).GetNameStringId());
			return name + "\n" + GetOffWhiteColor() + "x" + consumable.m_count;
		}

		RewardInstanceDataCustomisation customisation = data as RewardInstanceDataCustomisation;
		if (customisation != null)
		{
			return Get(customisation.m_nameStringID) + "\n" + GetOffWhiteColor() + Get(customisation.m_typeStringID);
		}

		RewardInstanceDataVIPToken vipToken = data as RewardInstanceDataVIPToken;
		if (vipToken != null)
		{
			return Get("STR_VIP") + "\n" + GetVIPColorString() + "x" + vipToken.m_count;
		}

		RewardInstanceDataCollectableToken token = data as RewardInstanceDataCollectableToken;
		if (token != null)
		{
			return Get("STR_COLLECTABLE_TOKEN_" + token.m_tokenType.ToString().ToUpper() + "_TOOLTIP");
		}

		return string.Empty;
	}

	// ---------------------------------------------------------------- helpers

	private static string GetCurrencyIcon(ECurrencyType currencyType)
	{
		switch (currencyType)
		{
			case ECurrencyType.Hard:
				return k_hardCurrencyIcon;
			case ECurrencyType.ValourMedal:
				return k_valourMedalIcon;
			default:
				return k_softCurrencyIcon;
		}
	}

	private static string GetCurrencyColorString(ECurrencyType currencyType)
	{
		switch (currencyType)
		{
			case ECurrencyType.Hard:
				return k_hardCurrencyColor;
			case ECurrencyType.ValourMedal:
				return k_valourMedalColor;
			default:
				return k_softCurrencyColor;
		}
	}

	/// <summary>
	/// Grouped in the language's way, e.g. "12,500".
	/// </summary>
	private static string FormatAmount(int amount)
	{
		return amount.ToString("N0");
	}

	private static void AppendTimeUnit(StringBuilder text, string stringID, int value, bool evenIfZero = false)
	{
		if (value == 0 && !evenIfZero)
		{
			return;
		}

		if (text.Length > 0)
		{
			text.Append(' ');
		}
		text.Append(string.Format(Get(stringID), value));
	}

	private static int ToByte(float channel)
	{
		return Mathf.RoundToInt(Mathf.Clamp01(channel) * 255f);
	}
}
