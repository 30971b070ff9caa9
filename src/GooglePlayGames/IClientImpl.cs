/*
 * Internal interface behind the client, whose members the caller picks by platform. It builds a
 * platform configuration from a client configuration and sets where popups appear for a given API
 * client pointer. It also creates a token client, which may be reset, and fetches player stats,
 * which are returned with a status code through a callback.
 */
using GooglePlayGames.Android;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace GooglePlayGames
{
	internal interface IClientImpl
	{
		GooglePlayGames.Native.PInvoke.PlatformConfiguration CreatePlatformConfiguration(GooglePlayGames.BasicApi.PlayGamesClientConfiguration clientConfig);

		void SetGravityForPopups(System.IntPtr apiClient, GooglePlayGames.BasicApi.Gravity gravity);

		TokenClient CreateTokenClient(bool reset);

		void GetPlayerStats(System.IntPtr apiClientPtr, System.Action<CommonStatusCodes, PlayerStats> callback);
	}
}
