/// <summary>
/// Grammatical gender of a noun, which picks the form of an adjective (see GrammarHelper).
/// </summary>
public enum EGrammaticalGender
{
	Masculine = 0
}
