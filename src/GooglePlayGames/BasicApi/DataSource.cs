namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// Indicates from where the <see cref="GooglePlayGames.BasicApi.ILocalUser"/>
	/// instance was loaded from (network or cache).
	/// </summary>
	public enum DataSource
	{
		/// <summary>
		/// ReadCacheOrNetwork is 0 and is the default. It may return cached data.
		/// </summary>
		ReadCacheOrNetwork,
		ReadNetworkOnly
	}
}
