/// <summary>
/// Pairs an opponent's player ID with their name as two public strings.
/// </summary>
public class GSMultiplayerOpponentData
{
    public string playerID;
    public string playerName;
}
