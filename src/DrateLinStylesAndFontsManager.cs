using UnityEngine;

/// <summary>
/// Holds a list of Text Styles used to style all text in the game. The Text Styles are TextMesh Pro style presets.
/// The DrateLinStylesAndFontsManager allows switching between Text Styles in real time, which updates all style usage accordingly.
/// </summary>
///
public class DrateLinStylesAndFontsManager : ScriptableObject
{
#region Data
	/// <summary>
	/// This is set by OnEnable when the asset loads. The static getters below dereference it, so
	/// the asset must have been loaded first.
	/// </summary>
	private static DrateLinStylesAndFontsManager s_instance = null;

	[SerializeField]
	private DrateLinStyle[] m_AllStyles;

	private EPTFontSet m_currentFontSet;

	public const string ROOT_LOC_FOLDER = "Assets/Bravadex/UI/UI Fonts";
#endregion Data

#region Life Cycle
	// This CANNOT be done from an object on demand (like PTSettings), as we need
	// to instantiate a resources and it must be done from the main thread.
	public static void InstantiateIfNeededAndSwitchToFont()
	{
		if (s_instance == null)
		{
			// We load this from non-monobehaviour scripts, so can't use serialize references to it (like we used to!)
			s_instance = Resources.Load<DrateLinStylesAndFontsManager>("DrateLinStylesAndFontsManager");
		}
		else
		{
			// force an update - this is used only when we need to assign font/styles to some UI
			// that is loaded later on.
			s_instance.UseFontSetForCurrentLanguage(true);
		}
	}

	void OnEnable()
	{
		// Force is used because m_currentFontSet's default value may already equal the requested
		// set, which would otherwise skip assigning fonts to the styles.
		s_instance = this;
		UseFontSetForCurrentLanguage(true);
	} // OnEnable
	#endregion Life Cycle

	/// <summary>
	/// force is purely here for debugging. You know it's OK to leave it 'false', right!?! :)
	/// </summary>
	/// <param name="force">If set to <c>true</c> force text refresh.</param>
	public void UseFontSetForCurrentLanguage(bool force = false)
	{
		EPTFontSet requestedFontset = GetFontSetFromLanguage(PTLanguages.GetCurrentLanguage());
			
		// switch the font if necessary
		if (requestedFontset != m_currentFontSet || force)
		{
			m_currentFontSet = requestedFontset;
			SelectFontSet(m_currentFontSet, true);
		}
	}

	/// <summary>
	/// Only ru_RU, zh_CN, zh_TW, ja_JP and ko_KR get their own sets; every other language uses
	/// Latin.
	/// </summary>
	public static EPTFontSet GetFontSetFromLanguage(PTLanguage language)
	{
		var fontSet = EPTFontSet.Latin; // Default

		switch (language)
		{
			case PTLanguage.ru_RU:
				fontSet = EPTFontSet.Cyrillic;
			break;

			case PTLanguage.zh_CN:
				fontSet = EPTFontSet.Chinese_Simplified;
			break;

			case PTLanguage.zh_TW:
				fontSet = EPTFontSet.Chinese_Traditional;
			break;

			case PTLanguage.ja_JP:
				fontSet = EPTFontSet.Japanese;
			break;

			case PTLanguage.ko_KR:
				fontSet = EPTFontSet.Korean;
			break;

			default:
				fontSet = EPTFontSet.Latin;
			break;
		}

		return fontSet;
	}

	/// <summary>
	/// This name is used as both the folder name and a file-name part. A set not listed here gives
	/// "Unknown".
	/// </summary>
	private static string GetCharsetName(EPTFontSet fontSet)
	{
		switch (fontSet)
		{
			case EPTFontSet.Chinese_Simplified:
			return "ChineseS";

			case EPTFontSet.Chinese_Traditional:
			return "ChineseT";
			
			case EPTFontSet.Japanese:
			return "Japanese";
			
			case EPTFontSet.Korean:
			return "Korean";
			
			case EPTFontSet.Cyrillic:
			return "Russian";

			case EPTFontSet.Latin:
			return "Latin";
		}

		return "Unknown";
	}

	public static string GetFolderNameFromFontSet(EPTFontSet fontSet)
	{
		return ROOT_LOC_FOLDER + "/" + GetCharsetName(fontSet);
	}

	/// <summary>
	/// The Chinese, Japanese and Korean sets share one atlas per charset, while Cyrillic and Latin
	/// use one atlas per font.
	/// </summary>
	public static bool CharsetUsesSharedAtlases(EPTFontSet fontSet)
	{
		switch (fontSet)
		{
			case EPTFontSet.Chinese_Simplified:
			return true;
			
			case EPTFontSet.Chinese_Traditional:
			return true;
			
			case EPTFontSet.Japanese:
			return true;
			
			case EPTFontSet.Korean:
			return true;
			
			case EPTFontSet.Cyrillic:
			return false;

			case EPTFontSet.Latin:
			return false;
		}

		return false;
	}

	/// <summary>
	/// These file-name parts are lower case, unlike GetCharsetName. For example, Cyrillic gives
	/// ROOT_LOC_FOLDER + "/used_characters_russian.txt".
	/// </summary>
	public static string GetAssetPath_UsedChars(EPTFontSet fontSet)
	{
		string usedChars = "??";

		switch (fontSet)
		{
			case EPTFontSet.Chinese_Simplified:
			usedChars = "chineseS";
			break;
			
			case EPTFontSet.Chinese_Traditional:
			usedChars = "chineseT";
			break;
			
			case EPTFontSet.Japanese:
			usedChars = "japanese";
			break;
			
			case EPTFontSet.Korean:
			usedChars = "korean";
			break;
			
			case EPTFontSet.Cyrillic:
			usedChars = "russian";
			break;

			case EPTFontSet.Latin:
			usedChars = "latin";
			break;

			default:
			usedChars = "no_used_chars";
			break;
		}

		return ROOT_LOC_FOLDER + "/used_characters_" + usedChars + ".txt";
	}

	/// <summary>
	/// For example, Latin, "Title", "Bold" gives
	/// ROOT_LOC_FOLDER/Latin/Title/Resources/Title_Latin_Bold.asset. Only the font asset sits under
	/// a Resources folder, so it can be loaded at runtime.
	/// </summary>
	public static string GetAssetPath_FontAsset(EPTFontSet charset, string fontName, string variant)
	{
		return	GetFolderNameFromFontSet(charset) + "/" + fontName + "/Resources/" + fontName + "_" + GetCharsetName(charset) + "_" + variant + ".asset";
	}
	public static string GetAssetPath_Material(EPTFontSet charset, string fontName, string variant)
	{
		return	GetFolderNameFromFontSet(charset) + "/" + fontName + "/" + fontName + "_" + GetCharsetName(charset) + "_" + variant + "_Material.asset";
	}

	// For shared atlases, fontName is not required.
	public static string GetAssetPath_Atlas(EPTFontSet charset, string fontName)
	{
		bool useSharedAtlas = CharsetUsesSharedAtlases(charset);

		if (useSharedAtlas)
		{
			// For example, Japanese gives ROOT_LOC_FOLDER/Japanese/Japanese_Atlas.asset, whatever
			// fontName is.
			return GetFolderNameFromFontSet(charset) + "/" + GetCharsetName(charset) + "_Atlas.asset";
		}
		else
		{
			// Standalone per-font atlasing
			return GetFolderNameFromFontSet(charset) + "/" + fontName + "/" + fontName + "_" + GetCharsetName(charset) + "_Atlas.asset";
		}
	}







	/// <summary>
	/// forceTextRefresh is not read here; every style receives the set. m_AllStyles must be
	/// assigned.
	/// </summary>
	public void SelectFontSet(EPTFontSet fontSet, bool forceTextRefresh = false)
	{
		for (int idx = 0; idx < m_AllStyles.Length; idx++)
		{
			m_AllStyles[idx].SelectFontSet(fontSet);
		}
	}

	public static DrateLinStyle GetDefaultStyle()
	{
		// This requires at least one slot. It returns null when the array is unset or its first
		// slot is empty.
		if (s_instance.m_AllStyles != null && s_instance.m_AllStyles[0] != null)
		{
			return s_instance.m_AllStyles[0];
		}

		return null;
	}

	public static DrateLinStyle[] GetAllStyles()
	{
		return s_instance.m_AllStyles;
	}
}
