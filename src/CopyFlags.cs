/// <summary>
/// How Stream.CopyTo (PTExtensionMethods) copies: All rewinds the source and copies the whole stream.
/// </summary>
public enum CopyFlags
{
	All = 0
}
