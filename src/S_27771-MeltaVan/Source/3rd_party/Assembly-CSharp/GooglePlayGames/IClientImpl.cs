/*
 * Internal contract for building platform configuration and token clients, fetching player stats
 * through a status-and-stats callback, and setting popup gravity via native pointers.
 */
using GooglePlayGames.BasicApi;
using GooglePlayGames.Native.PInvoke;
using System;

namespace GooglePlayGames
{
	internal interface IClientImpl
	{
		PlatformConfiguration CreatePlatformConfiguration(PlayGamesClientConfiguration clientConfig);

		TokenClient CreateTokenClient(bool reset);

		void GetPlayerStats(IntPtr apiClientPtr, Action<CommonStatusCodes, PlayerStats> callback);

		void SetGravityForPopups(IntPtr apiClient, Gravity gravity);
	}
}
