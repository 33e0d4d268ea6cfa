/*
 * Stats interface whose loadPlayerStats takes an api client and a flag and returns a pending
 * result, plus a Result subtype exposing PlayerStats.
 */
namespace Com.Google.Android.Gms.Games.Stats
{
		public interface Stats
		{
				Com.Google.Android.Gms.Common.Api.PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats (Com.Google.Android.Gms.Common.Api.GoogleApiClient arg_GoogleApiClient_1, bool arg_bool_2);
		}

		public interface Stats_LoadPlayerStatsResult : Com.Google.Android.Gms.Common.Api.Result
		{
				PlayerStats getPlayerStats ();
		}
}
