/// <summary>
/// Scene data read by the custom layouts: a layout name to match, Resources image paths, and a
/// string block with IDs.
/// </summary>
public class PTUICustomLayoutScene
{
    public string Name;
    public string Layout;
    public string[] Images;
    public string StringsBlock;
    public string[] Strings;
    public string AudioBank;
}
