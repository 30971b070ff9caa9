/// <summary>
/// Wraps one PTUICustomLayoutScene reference, with no behaviour of its own.
/// </summary>
public class StoryScene
{
    public PTUICustomLayoutScene CustomScene;
}
