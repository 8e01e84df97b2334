// Stands in for the engine's Social API (UnityEngine.Social) and the sign-in and leaderboard
// service behind it (Game Center, Google Play Games): sign-in succeeds, ReportScore keeps each
// board's best score, and ShowLeaderboardUI writes the boards to the screen.
using System;
using System.Collections.Generic;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool, string> callback);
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

        /// <summary>Keeps the board's best score. The game reports only once signed in.</summary>
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!boards.TryGetValue(board, out long best) || score > best)
            {
                boards[board] = score;
            }
            callback(true);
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
            public void Authenticate(Action<bool, string> callback)
            {
                callback(true, null);
            }
        }
    }
}
