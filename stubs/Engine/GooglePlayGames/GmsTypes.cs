// Stand-in for the Google Play Games plugin's Java bindings (Com.Google.Android.Gms types), written from the project's callers.
namespace Com.Google.Android.Gms.Common.Api
{
    public class GoogleApiClient
    {
    }

    public class PendingResult<R>
    {
    }

    public class Status
    {
    }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public class PlayerStats
    {
    }

    public class Stats_LoadPlayerStatsResultObject
    {
    }
}
