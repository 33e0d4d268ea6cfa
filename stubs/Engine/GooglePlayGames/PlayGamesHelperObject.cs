// Stand-in for the Google Play Games plugin (PlayGamesHelperObject), written from the project's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayGames.OurUtils
{
    /// <summary>Runs actions on the game thread: queued now, run in the next frame.</summary>
    public static class PlayGamesHelperObject
    {
        private static readonly List<Action> queue = new List<Action>();

        static PlayGamesHelperObject()
        {
            EngineHost.OnFrameUpdate += RunQueued;
            EngineHost.OnReset += () => queue.Clear();
        }

        public static void RunOnGameThread(Action action)
        {
            queue.Add(action);
        }

        private static void RunQueued()
        {
            if (queue.Count == 0)
            {
                return;
            }
            Action[] actions = queue.ToArray();
            queue.Clear();
            foreach (Action action in actions)
            {
                action();
            }
        }
    }
}
