using UnityEngine;
using TMPro;

/// <summary>
/// Screen whose address is held in a static, so it must be provided with ProvideURL before the
/// screen is entered.
/// </summary>
public class UIScreen_WebPage : UIFrontEndScreen
{
    [SerializeField]
    private TextMeshProUGUI m_displayText;
    static protected string s_url = string.Empty;

    /// <summary>
    /// The tasks to perform when this element is about to be shown
    /// </summary>
    public override void Enter()
    {
        base.Enter();
    }

    public static void ProvideURL( string url )
    {
        s_url = url;
    }
}
