// Stand-in for the GameSparks SDK's timer interface, which IControlledTimer (src/GameSparks/Platforms) extends.
namespace GameSparks.Platforms
{
	public interface IGameSparksTimer
	{
	}
}
