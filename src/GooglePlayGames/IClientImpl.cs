/*
 * Internal platform contracts: a client implementation builds a platform configuration and a
 * per-player token client, and fetches player stats by callback. The token client reads email and
 * tokens, some directly and some by callback.
 */
using System;

namespace GooglePlayGames
{
		internal interface IClientImpl
		{
				GooglePlayGames.Native.PInvoke.PlatformConfiguration CreatePlatformConfiguration ();

				TokenClient CreateTokenClient (string playerId, bool reset);

				void GetPlayerStats (IntPtr apiClientPtr, Action<GooglePlayGames.BasicApi.CommonStatusCodes, GooglePlayGames.BasicApi.PlayerStats> callback);
		}

		internal delegate void ReportProgress (string id, double progress, Action<bool> callback);

		internal interface TokenClient
		{
				string GetEmail ();

				void GetEmail (Action<GooglePlayGames.BasicApi.CommonStatusCodes, string> callback);

				string GetAccessToken ();

				void GetIdToken (string serverClientId, Action<string> idTokenCallback);

				void SetRationale (string rationale);
		}
}
