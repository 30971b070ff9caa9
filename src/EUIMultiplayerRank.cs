/// <summary>
/// Multiplayer rank icons in UIIcons.m_MultiplayerRanks; the value is the zero-based rank.
/// </summary>
public enum EUIMultiplayerRank
{
}
