// Stand-in for the GameSparks SDK's settings: the game sets the key and secret at start; nothing is read from anywhere else.
public static class GameSparksSettings
{
	public static bool PreviewBuild { get; private set; }

	public static string ApiKey { get; set; } = string.Empty;

	public static string ApiSecret { get; set; } = string.Empty;
}
