// Stand-in for the Google Play Games plugin (PlayGamesLocalUser), written from the project's callers.
using System;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    /// <summary>The signed-in player of PlayGamesPlatform; empty id and name while signed out.</summary>
    public class PlayGamesLocalUser : ILocalUser
    {
        public string id { get; private set; } = string.Empty;

        public string userName { get; private set; } = string.Empty;

        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            PlayGamesPlatform.Instance.Authenticate(callback, false);
        }

        internal void SignIn(string playerId, string playerName)
        {
            id = playerId;
            userName = playerName;
            authenticated = true;
        }

        internal void SignOut()
        {
            id = string.Empty;
            userName = string.Empty;
            authenticated = false;
        }
    }
}
