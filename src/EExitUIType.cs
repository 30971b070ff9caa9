/// <summary>
/// How the in-game menus are left (Game.ExitUI): back to play, back to play after a revive, the
/// mission again, or out to the front end. None means no exit is under way.
/// </summary>
public enum EExitUIType
{
	None,
	Resume,
	Revive,
	Restart,
	ExitToFE
}
