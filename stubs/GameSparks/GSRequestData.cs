// Stand-in for the GameSparks SDK's GSRequestData: the fields the game builds to send with a request.
namespace GameSparks.Core
{
	public class GSRequestData : GSData
	{
		public void AddNumber(string key, long number)
		{
			m_data[key] = number;
		}
	}
}
