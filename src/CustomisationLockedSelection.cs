/// <summary>
/// Pairs an UnlockState with an ID and a display name, all public fields set by the constructor.
/// </summary>
public class CustomisationLockedSelection
{
    public UnlockState m_state;
    public string m_id;
    public string m_dispName;

    public CustomisationLockedSelection(UnlockState state, string id, string dispName)
    {
        m_state = state;
        m_id = id;
        m_dispName = dispName;
    }
}
