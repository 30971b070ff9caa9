/// <summary>
/// Size of the hole that the tutorial background leaves around its target.
/// </summary>
public enum ETutorialBackgroundHoleScale
{
	Small,
	Big,
	Giant,
}
