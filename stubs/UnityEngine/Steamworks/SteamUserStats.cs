// Plain stand-in for Steamworks.NET's SteamUserStats: keeps stats, achievements and leaderboard scores in
// Steam.txt in the data folder, as Steam's servers keep them from one start to the next: read back when
// SteamAPI.Init starts, written when StoreStats or an upload stores them. Stats and achievements are read
// and set in the stored values themselves; StoreStats reports the achievements unlocked since the last store.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Steamworks
{
    public static class SteamUserStats
    {
        private class Leaderboard
        {
            public string Name;
            public int? Score;
        }

        // The only user on every leaderboard: the local one.
        private static readonly CSteamID _localUser = new CSteamID(1);

        private static readonly Dictionary<string, int> _storedStats = new Dictionary<string, int>();
        private static readonly HashSet<string> _storedAchievements = new HashSet<string>();
        // Achievements set since the last StoreStats, in the order they were set.
        private static readonly List<string> _unlocked = new List<string>();
        private static readonly List<Leaderboard> _leaderboards = new List<Leaderboard>();
        private static readonly List<LeaderboardEntry_t[]> _downloads = new List<LeaderboardEntry_t[]>();

        // The stored stats and achievements, for tests.
        public static IReadOnlyDictionary<string, int> Stats
        {
            get { return _storedStats; }
        }

        public static IReadOnlySet<string> Achievements
        {
            get { return _storedAchievements; }
        }

        // Leaderboard name to the local user's score, for boards that hold one.
        public static IReadOnlyDictionary<string, int> LeaderboardScores
        {
            get { return _leaderboards.Where(b => b.Score.HasValue).ToDictionary(b => b.Name, b => b.Score.Value); }
        }

        // Forgets everything.
        public static void Reset()
        {
            _storedStats.Clear();
            _storedAchievements.Clear();
            _unlocked.Clear();
            _leaderboards.Clear();
            _downloads.Clear();
        }

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "Steam.txt"); }
        }

        // One "stat<TAB>name<TAB>value", "achievement<TAB>name" or "board<TAB>name<TAB>score" line each.
        internal static void Load()
        {
            Reset();
            if (!File.Exists(FilePath))
                return;
            foreach (string[] parts in File.ReadAllLines(FilePath).Select(l => l.Split('\t')))
            {
                if (parts[0] == "stat")
                    _storedStats[parts[1]] = int.Parse(parts[2]);
                else if (parts[0] == "achievement")
                    _storedAchievements.Add(parts[1]);
                else
                    _leaderboards.Add(new Leaderboard { Name = parts[1], Score = int.Parse(parts[2]) });
            }
        }

        private static void Save()
        {
            File.WriteAllLines(FilePath, _storedStats.Select(p => "stat\t" + p.Key + "\t" + p.Value)
                .Concat(_storedAchievements.Select(a => "achievement\t" + a))
                .Concat(_leaderboards.Where(b => b.Score.HasValue).Select(b => "board\t" + b.Name + "\t" + b.Score.Value)));
        }

        private static ulong GameID
        {
            get { return (ulong)new CGameID(SteamUtils.GetAppID()); }
        }

        public static bool RequestCurrentStats()
        {
            SteamAPI.Queue(() => Callback<UserStatsReceived_t>.Dispatch(new UserStatsReceived_t { m_nGameID = GameID, m_eResult = EResult.k_EResultOK }));
            return true;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            // A name with no stored value gives 0 and true here, while Steam returns false for a
            // stat it does not know or before the current stats are received.
            _storedStats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool SetStat(string pchName, int nData)
        {
            // Any name is stored and true is returned here, while Steam returns false for a stat
            // that is not defined for the app or before the current stats arrive.
            _storedStats[pchName] = nData;
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = _storedAchievements.Contains(pchName);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            // Any name unlocks and gives true here, unlike Steam, which returns false for an
            // achievement that is not defined for the app.
            if (_storedAchievements.Add(pchName))
                _unlocked.Add(pchName);
            return true;
        }

        // No display data is configured here: the name is the API name and other keys are empty.
        public static string GetAchievementDisplayAttribute(string pchName, string pchKey)
        {
            return pchKey == "name" ? pchName : string.Empty;
        }

        public static bool StoreStats()
        {
            List<string> unlocked = _unlocked.ToList();
            _unlocked.Clear();
            Save();
            ulong gameID = GameID;
            SteamAPI.Queue(() =>
            {
                Callback<UserStatsStored_t>.Dispatch(new UserStatsStored_t { m_nGameID = gameID, m_eResult = EResult.k_EResultOK });
                foreach (string name in unlocked)
                    Callback<UserAchievementStored_t>.Dispatch(new UserAchievementStored_t { m_nGameID = gameID, m_rgchAchievementName = name });
            });
            return true;
        }

        public static SteamAPICall_t FindOrCreateLeaderboard(string pchLeaderboardName, ELeaderboardSortMethod eLeaderboardSortMethod, ELeaderboardDisplayType eLeaderboardDisplayType)
        {
            int index = _leaderboards.FindIndex(b => b.Name == pchLeaderboardName);
            if (index < 0)
            {
                _leaderboards.Add(new Leaderboard { Name = pchLeaderboardName });
                index = _leaderboards.Count - 1;
            }
            return SteamAPI.Call(new LeaderboardFindResult_t { m_hSteamLeaderboard = new SteamLeaderboard_t((ulong)index + 1), m_bLeaderboardFound = 1 });
        }

        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
        {
            Leaderboard board = _leaderboards[(int)hSteamLeaderboard.m_SteamLeaderboard - 1];
            bool hadScore = board.Score.HasValue;
            // The game always forces the update.
            bool changed = !hadScore || nScore != board.Score.Value;
            if (changed)
            {
                board.Score = nScore;
                Save();
            }
            // The new global rank is always 1 here, because the local user is the board's only
            // entry, while Steam reports the user's rank among all players.
            return SteamAPI.Call(new LeaderboardScoreUploaded_t
            {
                m_bSuccess = 1,
                m_hSteamLeaderboard = hSteamLeaderboard,
                m_nScore = nScore,
                m_bScoreChanged = (byte)(changed ? 1 : 0),
                m_nGlobalRankNew = 1,
                m_nGlobalRankPrevious = hadScore ? 1 : 0
            });
        }

        // The local user is the board's only entry, at rank 1; around the user, offset 0 is that entry.
        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd)
        {
            Leaderboard board = _leaderboards[(int)hSteamLeaderboard.m_SteamLeaderboard - 1];
            LeaderboardEntry_t[] entries = board.Score.HasValue && nRangeStart <= 0 && nRangeEnd >= 0
                ? new[] { new LeaderboardEntry_t { m_steamIDUser = _localUser, m_nGlobalRank = 1, m_nScore = board.Score.Value } }
                : new LeaderboardEntry_t[0];
            _downloads.Add(entries);
            return SteamAPI.Call(new LeaderboardScoresDownloaded_t
            {
                m_hSteamLeaderboard = hSteamLeaderboard,
                m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t((ulong)_downloads.Count),
                m_cEntryCount = entries.Length
            });
        }

        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
        {
            pLeaderboardEntry = default(LeaderboardEntry_t);
            int download = (int)hSteamLeaderboardEntries.m_SteamLeaderboardEntries - 1;
            if (download < 0 || download >= _downloads.Count || index < 0 || index >= _downloads[download].Length)
                return false;
            pLeaderboardEntry = _downloads[download][index];
            return true;
        }
    }
}
