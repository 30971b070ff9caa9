// Stand-in for the GameSparks SDK's message handler: the game's listener for every server message; no message arrives here.
using System;
using GameSparks.Api.Messages;

namespace GameSparks.Api
{
	public static class GSMessageHandler
	{
		public static Action<GSMessage> _AllMessages;
	}
}
