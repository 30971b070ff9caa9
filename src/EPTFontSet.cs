/// <summary>
/// The character sets that fonts are built for; each language uses one (see
/// DrateLinStylesAndFontsManager.GetFontSetFromLanguage). The names are parsed from the
/// localisation settings' font references.
/// </summary>
public enum EPTFontSet
{
	Latin,
	Cyrillic,
	Chinese_Simplified,
	Chinese_Traditional,
	Japanese,
	Korean
}
