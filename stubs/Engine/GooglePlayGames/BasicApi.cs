// Stand-in for the Google Play Games plugin (BasicApi and Native types the interface sources name), written from the project's callers.
namespace GooglePlayGames.BasicApi
{
    /// <summary>Outcome of a UI call.</summary>
    public enum UIStatus
    {
        Valid = 1,
        NotAuthorized = -3,
    }

    /// <summary>Status of a call answered through a callback.</summary>
    public enum CommonStatusCodes
    {
        Success = 0,
        SignInRequired = 4,
    }

    public enum ResponseStatus
    {
    }

    public class PlayerStats
    {
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Invitation
    {
    }

    public class TurnBasedMatch
    {
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public struct SavedGameMetadataUpdate
    {
    }
}

namespace GooglePlayGames.BasicApi.Nearby
{
    public struct EndpointDetails
    {
    }
}

namespace GooglePlayGames.BasicApi.Events
{
    public interface IEvent
    {
    }
}

namespace GooglePlayGames.Native.PInvoke
{
    public class PlatformConfiguration
    {
    }
}
