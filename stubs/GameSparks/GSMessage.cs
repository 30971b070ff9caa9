// Stand-in for the GameSparks SDK's server message; the server sends none here.
using GameSparks.Core;

namespace GameSparks.Api.Messages
{
	public class GSMessage
	{
		private GSData m_data = new GSData();

		public string JSONString
		{
			get { return m_data.JSON; }
		}
	}
}
