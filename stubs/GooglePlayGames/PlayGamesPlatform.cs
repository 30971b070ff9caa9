// Stand-in for Google Play Games' PlayGamesPlatform: the sign-in service; the player is never signed in here.
using GooglePlayGames.BasicApi.SavedGame;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		private static PlayGamesPlatform s_instance = new PlayGamesPlatform();
		private SavedGameClient m_savedGame = new SavedGameClient();

		public static PlayGamesPlatform Instance
		{
			get { return s_instance; }
		}

		public SavedGameClient SavedGame
		{
			get { return m_savedGame; }
		}

		public bool IsAuthenticated()
		{
			return false;
		}
	}
}
