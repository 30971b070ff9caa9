/*
 * Timer interface that is advanced by hand: callers push time in through Update with a tick count.
 */
namespace GameSparks.Platforms
{
	public interface IControlledTimer : IGameSparksTimer
	{

		void Update(long ticks);
	}

}
