// Stands in for the engine's Social API (UnityEngine.Social) and the sign-in and leaderboard
// service behind it (Game Center, Google Play Games): sign-in succeeds, ReportScore keeps each
// board's best score, and ShowLeaderboardUI writes the boards to the screen.
using System;
using System.Collections.Generic;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
        void Authenticate(Action<bool, string> callback);
        bool authenticated { get; }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        static readonly LocalUser user = new LocalUser();
        static readonly SortedDictionary<string, long> boards = new SortedDictionary<string, long>(StringComparer.Ordinal);

        public static ILocalUser localUser
        {
            get { return user; }
        }

        /// <summary>Keeps the board's best score; fails while nobody is signed in or without a board.</summary>
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = user.authenticated && !string.IsNullOrEmpty(board);
            if (ok && (!boards.TryGetValue(board, out long best) || score > best))
            {
                boards[board] = score;
            }
            if (callback != null)
            {
                callback(ok);
            }
        }

        public static void ShowLeaderboardUI()
        {
            if (boards.Count == 0)
            {
                Console.Out.WriteLine("LEADERBOARD empty");
            }
            foreach (var board in boards)
            {
                Console.Out.WriteLine("LEADERBOARD " + board.Key + ": " + board.Value);
            }
        }

        class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                if (callback != null)
                {
                    callback(true);
                }
            }

            public void Authenticate(Action<bool, string> callback)
            {
                authenticated = true;
                if (callback != null)
                {
                    callback(true, null);
                }
            }
        }
    }
}
