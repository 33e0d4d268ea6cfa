// Stand-in for the Unity engine (UnityEngine.Social, UnityEngine.SocialPlatforms.ILocalUser), written from the project's callers.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }
        string userName { get; }
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    // The platform's local user: signing in succeeds with a stand-in account of this device.
    public static class Social
    {
        private static StandInLocalUser m_LocalUser = new StandInLocalUser();

        public static ILocalUser localUser
        {
            get { return m_LocalUser; }
        }

        // There is no achievements screen to show.
        public static void ShowAchievementsUI()
        {
        }

        // Accepted while the user is signed in.
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (callback != null)
            {
                callback(m_LocalUser.authenticated);
            }
        }

        internal static void Reset()
        {
            m_LocalUser = new StandInLocalUser();
        }

        private sealed class StandInLocalUser : ILocalUser
        {
            private bool m_Authenticated;

            public string id
            {
                get { return m_Authenticated ? "local_" + SystemInfo.deviceUniqueIdentifier.Substring(0, 12) : "0"; }
            }

            public string userName
            {
                get { return m_Authenticated ? "Player" : ""; }
            }

            public bool authenticated
            {
                get { return m_Authenticated; }
            }

            public void Authenticate(Action<bool> callback)
            {
                m_Authenticated = true;
                if (callback != null)
                {
                    callback(true);
                }
            }
        }
    }
}
