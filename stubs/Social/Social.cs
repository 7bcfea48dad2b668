// Stands in for UnityEngine.Social: sign-in always succeeds; reported achievements and scores are kept in memory and printed by the Show*UI calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                callback(true);
            }
        }

        /// <summary>The platform the calls go to; null is the default one.</summary>
        public static ISocialPlatform Active { get; set; }

        public static ILocalUser localUser { get; } = new LocalUser();

        /// <summary>Progress reported for each achievement id (100 = unlocked).</summary>
        public static readonly Dictionary<string, double> achievements = new Dictionary<string, double>();
        /// <summary>Best score reported to each leaderboard.</summary>
        public static readonly Dictionary<string, long> scores = new Dictionary<string, long>();

        /// <summary>A fresh program: signed out, nothing reported.</summary>
        internal static void Reset()
        {
            ((LocalUser)localUser).authenticated = false;
            Active = null;
            achievements.Clear();
            scores.Clear();
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            achievements[achievementID] = progress;
            callback(true);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            long best;
            if (!scores.TryGetValue(board, out best) || score > best)
            {
                scores[board] = score;
            }
            callback(true);
        }

        public static void ShowAchievementsUI()
        {
            Debug.Log("Achievements: " + string.Join(", ", achievements.Select(a => a.Key + " " + a.Value + "%")));
        }

        public static void ShowLeaderboardUI()
        {
            Debug.Log("Leaderboards: " + string.Join(", ", scores.Select(s => s.Key + " " + s.Value)));
        }
    }
}
