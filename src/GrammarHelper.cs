/// <summary>
/// Word forms for languages whose adjectives and nouns change with gender and number. A text entry
/// may hold several forms separated by '|', and an adjective may start with a grammar tag in
/// square brackets:
///   adjective: "[AFTER]form|form|..." - masculine singular, masculine plural, then the same pair
///              for each further gender; "[AFTER]" puts the adjective after the noun.
///   noun:      "singular|plural".
/// An entry with one form (English) uses it everywhere; with no tag the adjective goes first.
/// </summary>
public static class GrammarHelper
{
	private const char k_formSeparator = '|';
	private const string k_afterNounTag = "AFTER";

	/// <summary>
	/// The tag at the start of the text, without its brackets; empty when there is none.
	/// </summary>
	public static string GetGrammarTag(string text)
	{
		if (!string.IsNullOrEmpty(text) && text[0] == '[')
		{
			int end = text.IndexOf(']');
			if (end > 0)
			{
				return text.Substring(1, end - 1);
			}
		}

		return string.Empty;
	}

	public static bool IsAfterNounFromAdjectiveString(string grammarTag)
	{
		return grammarTag == k_afterNounTag;
	}

	/// <summary>
	/// The adjective's form for the noun's number and gender; removeTag drops the leading grammar
	/// tag. A form the entry lacks falls back to its first form.
	/// </summary>
	public static string GetAdjective(string adjectiveText, bool plural, EGrammaticalGender gender, bool removeTag)
	{
		string tag = GetGrammarTag(adjectiveText);
		string forms = adjectiveText;
		if (tag.Length > 0)
		{
			forms = adjectiveText.Substring(tag.Length + 2);
		}

		string adjective = GetForm(forms, (int)gender * 2 + (plural ? 1 : 0));

		if (!removeTag && tag.Length > 0)
		{
			adjective = "[" + tag + "]" + adjective;
		}

		return adjective;
	}

	/// <summary>
	/// The noun's text entry in the form for count: singular for 1, plural otherwise.
	/// </summary>
	public static string GetCountedNoun(string nounStringID, int count)
	{
		return GetForm(GameText.Get(nounStringID), count == 1 ? 0 : 1);
	}

	private static string GetForm(string forms, int index)
	{
		string[] split = forms.Split(k_formSeparator);
		return index < split.Length ? split[index] : split[0];
	}
}
