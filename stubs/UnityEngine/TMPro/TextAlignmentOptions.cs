// Stands in for the Unity engine's TextMesh Pro: TMPro.TextAlignmentOptions.
namespace TMPro
{
	public enum TextAlignmentOptions
	{
		Left = 513,
		Center = 514
	}
}
