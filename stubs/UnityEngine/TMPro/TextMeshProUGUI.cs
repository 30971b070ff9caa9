// Stands in for the Unity engine's TextMesh Pro: TMPro.TextMeshProUGUI, the UI text element.
namespace TMPro
{
	public class TextMeshProUGUI : TMP_Text
	{
	}
}
