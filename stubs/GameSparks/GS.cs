// Stand-in for the GameSparks SDK's GS: the connection to the game's server, which is never available or authenticated here.
using System;
using System.Collections.Generic;
using GameSparks.Platforms;

namespace GameSparks.Core
{
	public static class GS
	{
		private static List<Action> s_replies = new List<Action>();
		private static PlatformBase s_platform = new PlatformBase();

		/// <summary>
		/// Raised with the player id when authentication changes; never raised here.
		/// </summary>
		public static Action<string> GameSparksAuthenticated;

		public static bool Available
		{
			get { return false; }
		}

		public static bool Authenticated
		{
			get { return false; }
		}

		/// <summary>
		/// The GameSparksUnity component that runs the SDK, or null when none is alive.
		/// </summary>
		public static GameSparksUnity Instance { get; internal set; }

		public static PlatformBase GSPlatform
		{
			get { return s_platform; }
		}

		public static void Reconnect()
		{
		}

		public static void Disconnect()
		{
		}

		internal static void QueueReply(Action reply)
		{
			s_replies.Add(reply);
		}

		/// <summary>
		/// Replies queued while these run wait for the next call.
		/// </summary>
		internal static void DeliverReplies()
		{
			List<Action> replies = s_replies;
			s_replies = new List<Action>();
			foreach (Action reply in replies)
			{
				reply();
			}
		}
	}
}
