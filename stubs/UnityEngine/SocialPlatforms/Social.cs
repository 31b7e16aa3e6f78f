// Stand-in for Unity's Social API (UnityEngine.Social and UnityEngine.SocialPlatforms) with a local
// leaderboard service in place of Google Play Games: the local user signs in at once, each
// leaderboard keeps the best score reported to it (in memory), and showing the leaderboard screen
// is counted. The host reads what happened from Local: BestScores, LeaderboardUIShownCount.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SocialPlatforms
{
    public enum UserState { Online, OnlineAndAway, OnlineAndBusy, Offline, Playing }

    public struct Range
    {
        public int from;
        public int count;
        public Range(int fromValue, int valueCount) { from = fromValue; count = valueCount; }
    }

    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        bool isFriend { get; }
        UserState state { get; }
        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        void Authenticate(Action<bool, string> callback);
        void LoadFriends(Action<bool> callback);
        IUserProfile[] friends { get; }
        bool authenticated { get; }
        bool underage { get; }
    }

    public interface IScore
    {
        void ReportScore(Action<bool> callback);
        string leaderboardID { get; set; }
        long value { get; set; }
        DateTime date { get; }
        string formattedValue { get; }
        string userID { get; }
        int rank { get; }
    }

    public interface IAchievement
    {
        void ReportProgress(Action<bool> callback);
        string id { get; set; }
        double percentCompleted { get; set; }
        bool completed { get; }
        bool hidden { get; }
        DateTime lastReportedDate { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void LoadScores(string leaderboardID, Action<IScore[]> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    /// <summary>The in-memory social platform (Unity's own name for its local one).</summary>
    public class Local : ISocialPlatform
    {
        static readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();
        static readonly Dictionary<string, double> achievementProgress = new Dictionary<string, double>();
        readonly LocalUser user = new LocalUser();

        /// <summary>The best score reported to each leaderboard.</summary>
        public static IReadOnlyDictionary<string, long> BestScores { get { return bestScores; } }
        /// <summary>The progress reported for each achievement (0 to 100).</summary>
        /// <summary>How often the leaderboard screen was opened.</summary>
        public static int LeaderboardUIShownCount { get; private set; }

        public ILocalUser localUser { get { return user; } }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!user.authenticated || string.IsNullOrEmpty(board))
            {
                Debug.LogError(!user.authenticated ? "Social: you need to authenticate the local user first" : "Social: no leaderboard id");
                if (callback != null) callback(false);
                return;
            }
            long best;
            if (!bestScores.TryGetValue(board, out best) || score > best) bestScores[board] = score;
            Debug.Log("Social: score " + score + " reported to " + board + " (best " + bestScores[board] + ")");
            if (callback != null) callback(true);
        }

        public void LoadScores(string leaderboardID, Action<IScore[]> callback)
        {
            long best;
            // Only the local user's own best comes back, always at rank 1; a real leaderboard
            // service returns entries of other players too.
            var scores = leaderboardID != null && user.authenticated && bestScores.TryGetValue(leaderboardID, out best)
                ? new IScore[] { new Score(this, leaderboardID, best, user.id, 1) }
                : new IScore[0];
            if (callback != null) callback(scores);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!user.authenticated || string.IsNullOrEmpty(achievementID))
            {
                if (callback != null) callback(false);
                return;
            }
            double old;
            if (!achievementProgress.TryGetValue(achievementID, out old) || progress > old) achievementProgress[achievementID] = progress;
            if (callback != null) callback(true);
        }

        public void ShowLeaderboardUI()
        {
            LeaderboardUIShownCount++;
            Debug.Log("Social: leaderboard screen shown");
        }

        public void ShowAchievementsUI()
        {
            // Only logs: no screen opens and nothing is counted, where a real platform opens its
            // achievements screen.
            Debug.Log("Social: achievements screen shown");
        }

        sealed class LocalUser : ILocalUser
        {
            public string userName { get { return "Local Player"; } }
            public string id { get { return "local-player"; } }
            public bool isFriend { get { return false; } }
            public UserState state { get { return authenticated ? UserState.Online : UserState.Offline; } }
            public Texture2D image { get { return null; } }
            public IUserProfile[] friends { get { return new IUserProfile[0]; } }
            public bool authenticated { get; private set; }
            public bool underage { get { return false; } }

            public void Authenticate(Action<bool> callback) { Authenticate((ok, message) => { if (callback != null) callback(ok); }); }
            /// <summary>
            /// Sign-in always succeeds at once with an empty message, and the callback runs before
            /// this method returns; Google Play Games signs in asynchronously and can fail.
            /// </summary>
            public void Authenticate(Action<bool, string> callback)
            {
                if (!authenticated) Debug.Log("Social: local user signed in");
                authenticated = true;
                if (callback != null) callback(true, "");
            }
            public void LoadFriends(Action<bool> callback) { if (callback != null) callback(authenticated); }
        }

        sealed class Score : IScore
        {
            readonly Local platform;
            public Score(Local platform, string board, long value, string userID, int rank)
            {
                this.platform = platform;
                leaderboardID = board;
                this.value = value;
                this.userID = userID;
                this.rank = rank;
                // The date is when LoadScores built this Score, not when the score was reported;
                // in Unity it is when the score was earned.
                date = DateTime.Now;
            }
            public string leaderboardID { get; set; }
            public long value { get; set; }
            public DateTime date { get; private set; }
            public string formattedValue { get { return value.ToString(); } }
            public string userID { get; private set; }
            public int rank { get; private set; }
            public void ReportScore(Action<bool> callback) { platform.ReportScore(value, leaderboardID, callback); }
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        static ISocialPlatform active;

        /// <summary>The platform the calls go to; the local one unless the host sets another.</summary>
        public static ISocialPlatform Active
        {
            get { return active ?? (active = new Local()); }
            set { active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void LoadScores(string leaderboardID, Action<IScore[]> callback) { Active.LoadScores(leaderboardID, callback); }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
    }
}
