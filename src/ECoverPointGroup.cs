/// <summary>
/// Declares no named values; any value is a cast int, default 0.
/// </summary>
public enum ECoverPointGroup
{
}
