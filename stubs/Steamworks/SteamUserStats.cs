// Stands in for Steamworks.NET's SteamUserStats (achievements and leaderboards, kept in memory) and its callback types.
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public static class SteamUserStats
    {
        /// <summary>Achievements set, in the order they were first set.</summary>
        public static readonly List<string> achievements = new List<string>();
        /// <summary>Best score uploaded to each leaderboard.</summary>
        public static readonly Dictionary<string, int> leaderboards = new Dictionary<string, int>();

        static readonly List<string> unstored = new List<string>();
        static readonly List<string> boardNames = new List<string>();

        static ulong GameId()
        {
            return (ulong)new CGameID(SteamUtils.GetAppID());
        }

        public static bool RequestCurrentStats()
        {
            // Posts a successful UserStatsReceived_t immediately, whereas Steam answers later from
            // its servers and can report a failure.
            SteamAPI.Post(new UserStatsReceived_t { m_nGameID = GameId(), m_eResult = EResult.k_EResultOK });
            return true;
        }

        public static bool SetAchievement(string name)
        {
            if (!achievements.Contains(name))
            {
                achievements.Add(name);
                unstored.Add(name);
            }
            return true;
        }

        public static bool StoreStats()
        {
            Debug.Log("Steam: stats stored, achievements: " + string.Join(", ", achievements));
            SteamAPI.Post(new UserStatsStored_t { m_nGameID = GameId(), m_eResult = EResult.k_EResultOK });
            foreach (string name in unstored)
            {
                SteamAPI.Post(new UserAchievementStored_t { m_nGameID = GameId(), m_rgchAchievementName = name });
            }
            unstored.Clear();
            return true;
        }

        public static SteamAPICall_t FindLeaderboard(string name)
        {
            // In this stub any name is found and is created on first use, whereas Steam's
            // FindLeaderboard reports a board that does not exist as not found.
            if (!boardNames.Contains(name))
            {
                boardNames.Add(name);
            }
            SteamLeaderboard_t board = new SteamLeaderboard_t((ulong)boardNames.IndexOf(name) + 1);
            return SteamAPI.Call(new LeaderboardFindResult_t { m_hSteamLeaderboard = board, m_bLeaderboardFound = 1 });
        }

        /// <summary>The only method there is, KeepBest, keeps the higher of the stored and the new score.</summary>
        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t board, ELeaderboardUploadScoreMethod method, int score, int[] details, int detailsCount)
        {
            // The details array is ignored here, while Steam stores it with the score.
            string name = boardNames[(int)board.id - 1];
            int best;
            if (!leaderboards.TryGetValue(name, out best) || score > best)
            {
                leaderboards[name] = score;
            }
            Debug.Log("Steam: score " + score + " uploaded to leaderboard " + name + " (best " + leaderboards[name] + ")");
            return SteamAPI.Call(new LeaderboardScoreUploaded_t { m_bSuccess = 1 });
        }
    }

    public struct SteamLeaderboard_t
    {
        internal readonly ulong id;

        internal SteamLeaderboard_t(ulong id)
        {
            this.id = id;
        }
    }

    public enum ELeaderboardUploadScoreMethod
    {
        k_ELeaderboardUploadScoreMethodKeepBest,
    }

    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultInvalidParam,
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    /// <summary>Zero progress values mean the achievement was unlocked outright.</summary>
    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }

    public struct LeaderboardFindResult_t
    {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public byte m_bLeaderboardFound;
    }

    public struct LeaderboardScoreUploaded_t
    {
        public byte m_bSuccess;
    }
}
