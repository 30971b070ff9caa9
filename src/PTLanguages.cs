using System.Collections.Generic;
using System;
using UnityEngine;
using System.Threading;
using System.Linq;

public class PTLanguages
{
	/// <summary>
	/// Characters always put into font atlases, whatever the language.
	/// </summary>
	public const string FORCED_CHARACTERS = "!\"#%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_`abcdefghijklmnopqrstuvwxyz{|}~®©€¥$£";

	static int s_currentSupportedLanguageIndex = -1;
	static List<PTLanguage> s_supportedLanguages = new List<PTLanguage>();

	static Dictionary<SystemLanguage, PTLanguage> s_languageDictionary = new Dictionary<SystemLanguage, PTLanguage>
	{
		{SystemLanguage.English,    PTLanguage.en_GB},
		{SystemLanguage.French,     PTLanguage.fr_FR},
		{SystemLanguage.Italian,    PTLanguage.it_IT},
		{SystemLanguage.German,     PTLanguage.de_DE},
		{SystemLanguage.Spanish,    PTLanguage.es_MX},
		{SystemLanguage.Portuguese, PTLanguage.pt_BR},
		{SystemLanguage.Polish,     PTLanguage.pl_PL},
		{SystemLanguage.Russian,    PTLanguage.ru_RU},
		{SystemLanguage.Japanese,   PTLanguage.ja_JP},
		{SystemLanguage.ChineseSimplified, PTLanguage.zh_CN},
		{SystemLanguage.ChineseTraditional, PTLanguage.zh_TW},
		{SystemLanguage.Korean, PTLanguage.ko_KR},
		{SystemLanguage.Turkish, PTLanguage.tr_TR}
	};

	public static PTLanguage systemPTLanguage
	{
		get
		{
			SystemLanguage sysLanguage = Application.systemLanguage;
			PTLanguage outLang = PTLanguage.en_GB;
			// TryGetValue sets outLang to the default value when no key is found, so the en_GB
			// assignment above does not survive a miss.
			s_languageDictionary.TryGetValue(sysLanguage, out outLang);

#if UNITY_ANDROID && !UNITY_EDITOR
			// Uses the Android Java bridge, so this needs an Android player.
			using (AndroidJavaClass jcLocale = new AndroidJavaClass("java.util.Locale"))
			{
				using (AndroidJavaObject joLocale = jcLocale.CallStatic<AndroidJavaObject>("getDefault"))
				{
					string sLocale = joLocale.Call<string>("toString");

					// Android doesn't differentiate between traditional and "mainland" chinese
					if (sLocale == "zh_TW")
					{
						outLang = PTLanguage.zh_TW;
					}
				}
			}
#endif
			return outLang;
		}
	}

	public static string GetDeviceCountryString()
	{
		string region = "GB";

		return region;
	}

	public static string GetFilenameWithLanguage(string filename)
	{
		// Puts the language ID in front of the last extension, for example "menu.txt" to
		// "menumenu" style "menuen_GB.txt"; a name with no '.' makes the index -1 and Insert
		// throws.
		int index = filename.LastIndexOf('.');
		return filename.Insert(index, GetCurrentLanguageID());
	}

	public static string GetStringWithoutLanguageExtension(string inString)
	{
		foreach (PTLanguage lang in s_languageDictionary.Values)
		{
			// Cuts from the first "_<language>" found, for example "title_fr_FR.png" to "title";
			// gives null when no language matches.
			string delimitter = "_" + lang;
			if (inString.Contains(delimitter))
			{
				int i = inString.IndexOf(delimitter);
				return inString.Remove(i);
			}
		}
		return null;
	}

	public static PTLanguage GetCurrentLanguage()
	{
		// Before Initialise, en_GB is reported whatever the device language.
		if (s_currentSupportedLanguageIndex == -1) return PTLanguage.en_GB;

		return s_supportedLanguages[s_currentSupportedLanguageIndex];
	}

	public static string GetCurrentLanguageID()
	{
		return GetCurrentLanguage().ToString();
	}

	public static string GetLanguageID(PTLanguage language)
	{
		return language.ToString();
	}

	/// <summary>
	/// Adds to the list without clearing it, so calling this twice keeps duplicates.
	/// </summary>
	public static void Initialise(List<PTLanguage> supportedLanguages)
	{
		foreach (PTLanguage language in supportedLanguages)
		{
			s_supportedLanguages.Add(language);
		}

		// Default to the first supported language
		s_currentSupportedLanguageIndex = 0;

		// See if we have a culture override based on locale
		PTLanguage sysLang = systemPTLanguage;
		int spIndex = s_supportedLanguages.IndexOf(sysLang);

		if (spIndex >= 0)
		{
			s_currentSupportedLanguageIndex = spIndex;
		}
		
		SetCulture();
	}

	private static void SetCulture()
	{	
		// Turns the enum name into a culture name, for example de_DE to de-DE.
		string cultureString = s_supportedLanguages[s_currentSupportedLanguageIndex].ToString().Replace('_', '-');

		// Locale set to turkish breaks string.Format for decimal places.
		if (cultureString == "tr-TR")
		{
			// The Turkish culture is swapped for Italian for number formatting.
			cultureString = "it-IT";
		}

		// Localisation for English United States
		string region = GetDeviceCountryString();
		// GetDeviceCountryString always returns "GB" here, so this branch never runs.
		if (region == "US")
		{
			cultureString = "en-US";
		}

		Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(cultureString);
	}

	public static void CycleSupportedLanguage()
	{
		s_currentSupportedLanguageIndex++;

		if (s_currentSupportedLanguageIndex >= s_supportedLanguages.Count)
		{
			s_currentSupportedLanguageIndex = 0;
		}

		// Text blocks are reloaded before the culture changes.
		DrateLin.ReloadAllBlocks();

		SetCulture();
	}

	public static void SetSupportedLanguage(PTLanguage language)
	{
		// An unsupported language gives -1, and then SetCulture throws on the index.
		s_currentSupportedLanguageIndex = s_supportedLanguages.FindIndex(x => x == language);
		DrateLin.ReloadAllBlocks();

		SetCulture();
	}
	
	public static bool IsSupportedLanguage(PTLanguage lang)
	{
		for (int i = 0; i < s_supportedLanguages.Count; i++)
		{
			if (lang == s_supportedLanguages[i])
			{
				return true;
			}
		}
		return false;
	}
	
	public static string GetCurrentCulture()
	{	
		return System.Threading.Thread.CurrentThread.CurrentCulture.DisplayName;
	}
}
