/// <summary>
/// Enum for how a login was made, from None through token and social logins to username and
/// password.
/// </summary>
public enum GameSparksLoginType
{
	None,
	SavedAuthToken,
	GameCenter,
	Facebook,
	Device,
	Google,
	UsernamePassword
}
