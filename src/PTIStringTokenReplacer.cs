/// <summary>
/// A simple interface to provide a localization module with a utility to make string replacements
/// </summary>
public interface PTIStringTokenReplacer
{
	/// <summary>
	/// Take a string with tokens of some kind in it, and put the replacements in
	/// </summary>
	/// <param name="str">The string that has tokens</param>
	/// <returns>A string that is the product of making all replacements to tokens as necessary</returns>
	string ReplaceTokens( string str );
}
