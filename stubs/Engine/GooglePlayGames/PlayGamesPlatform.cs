// Stand-in for the Google Play Games plugin (PlayGamesPlatform), written from the project's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    /// <summary>
    /// The sign-in service. Authenticate signs in at once with the stand-in account and answers success;
    /// the account is this device's unless the host names one (AccountId, AccountName, AccountEmail).
    /// Achievement and UI calls are recorded in Calls and answer success while signed in.
    /// </summary>
    public class PlayGamesPlatform
    {
        /// <summary>Host-facing: the account's player id; null means this device's own, "g" and 20 hex digits.</summary>
        public static string AccountId;

        /// <summary>Host-facing: the account's display name; null means "Player".</summary>
        public static string AccountName;

        /// <summary>Host-facing: the account's email; null means the player id at example.com.</summary>
        public static string AccountEmail;

        /// <summary>
        /// Host-facing: the calls made, in order: "Authenticate silent=True|False", "SignOut",
        /// "ShowAchievementsUI", "ReportProgress ID PROGRESS", "IncrementAchievement ID STEPS".
        /// </summary>
        public static readonly List<string> Calls = new List<string>();

        private static PlayGamesPlatform instance;

        private readonly PlayGamesLocalUser user = new PlayGamesLocalUser();

        static PlayGamesPlatform()
        {
            EngineHost.OnReset += () =>
            {
                instance = null;
                Calls.Clear();
                AccountId = null;
                AccountName = null;
                AccountEmail = null;
            };
        }

        private PlayGamesPlatform()
        {
        }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayGamesPlatform();
                }
                return instance;
            }
        }

        private static string PlayerId()
        {
            if (AccountId != null)
            {
                return AccountId;
            }
            return "g" + SystemInfo.deviceUniqueIdentifier.Substring(0, 20);
        }

        public ILocalUser localUser
        {
            get { return user; }
        }

        public bool IsAuthenticated()
        {
            return user.authenticated;
        }

        public void Authenticate(Action<bool> callback, bool silent)
        {
            Calls.Add("Authenticate silent=" + silent);
            user.SignIn(PlayerId(), AccountName ?? "Player");
            if (callback != null)
            {
                callback(true);
            }
        }

        public void GetUserEmail(Action<CommonStatusCodes, string> callback)
        {
            if (IsAuthenticated())
            {
                callback(CommonStatusCodes.Success, AccountEmail ?? user.id + "@example.com");
            }
            else
            {
                callback(CommonStatusCodes.SignInRequired, null);
            }
        }

        public void SignOut()
        {
            Calls.Add("SignOut");
            user.SignOut();
        }

        public void ShowAchievementsUI(Action<UIStatus> callback)
        {
            Calls.Add("ShowAchievementsUI");
            if (callback != null)
            {
                callback(IsAuthenticated() ? UIStatus.Valid : UIStatus.NotAuthorized);
            }
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Calls.Add("ReportProgress " + achievementID + " " + progress.ToString(CultureInfo.InvariantCulture));
            if (callback != null)
            {
                callback(IsAuthenticated());
            }
        }

        public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
        {
            Calls.Add("IncrementAchievement " + achievementID + " " + steps);
            if (callback != null)
            {
                callback(IsAuthenticated());
            }
        }
    }
}
