using UnityEngine;
using Steamworks;

/// <summary>
/// Steam implementation of Platform. Update runs a chain of requests: stats first, then finding the
/// leaderboard once stats arrive, then downloading the player's own entry once the board is found.
/// Each step waits on the flag that the previous callback sets, so no step runs against an unset
/// handle.
/// </summary>
public class SteamPlatform : Platform {

    protected Callback<GameOverlayActivated_t> m_GameOverlayActivated;
    /// <summary>
    /// Compared with m_nGameID in the stat callbacks, so results that belong to other app IDs are
    /// ignored.
    /// </summary>
    private CGameID m_GameID;

    //NOTE - Analytics - see https://partner.steamgames.com/doc/features/leaderboards

    private bool m_bRequestedStats;
    /// <summary>
    /// Set only by OnUserStatsReceived with an OK result. Until then Update returns early, so local
    /// defaults are never written over the server's stats.
    /// </summary>
    private bool m_bStatsValid;
    private bool m_bRequestedLeaderboardFame;
    private bool m_bLeaderboardFameValid;
    private bool m_bRequestedDownloadLeaderboardFame;
    private bool m_bLeaderboardDownloadFameValid;
    //monitors stats being changed
    private bool m_bStoreStats;
    private bool m_bUploadToLeaderboard;
    /// <summary>
    /// Filled by OnLeaderboardFindResult. The upload and download calls pass this handle, so they
    /// must not run before m_bLeaderboardFameValid is true.
    /// </summary>
    SteamLeaderboard_t m_SteamLeaderboard;
    SteamLeaderboardEntries_t m_SteamLeaderboardEntries;

    //Steam stat callbacks
    protected Callback<UserStatsReceived_t> m_UserStatsReceived;
    protected Callback<UserStatsStored_t> m_UserStatsStored;
    protected Callback<UserAchievementStored_t> m_UserAchievementStored;

    protected Callback<UserAchievementStored_t> m_UserLeaderboardScoreUploaded;


    //Leaderboards
    CallResult<LeaderboardFindResult_t> LeaderboardFindResult;
    CallResult<LeaderboardScoresDownloaded_t> LeaderboardScoresDownloaded;
    CallResult<LeaderboardScoreUploaded_t> LeaderboardScoreUploaded;

    /// <summary>
    /// Stat callbacks are registered here, and the overlay callback and call results in OnEnable.
    /// Both happen only when SteamManager.Initialized, so otherwise these fields stay null.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        if (SteamManager.Initialized)
        {
            string name = SteamFriends.GetPersonaName();
            Debug.Log(name);

            // Cache the GameID for use in the Callbacks
            m_GameID = new CGameID(SteamUtils.GetAppID());
            Debug.Log(m_GameID);

            m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
            m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
            m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);

            // These need to be reset to get the stats upon an Assembly reload in the Editor.
            m_bRequestedStats = false;
            m_bStatsValid = false;
            m_bRequestedLeaderboardFame = false;
        }
    }

    /// <summary>
    /// GetLeaderboard, UploadLeaderboardScore and DownloadPlayerLeaderboardScore call Set on these
    /// CallResults, so those methods must not run before OnEnable has created them.
    /// </summary>
    protected override void OnEnable()
    {
        if (SteamManager.Initialized)
        {
            m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);

            LeaderboardFindResult = CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFindResult);
            LeaderboardScoresDownloaded = CallResult<LeaderboardScoresDownloaded_t>.Create(OnLeaderboardScoresDownloaded);
            LeaderboardScoreUploaded = CallResult<LeaderboardScoreUploaded_t>.Create(OnLeaderboardScoreUploaded);
        }
    }

    /// <summary>
    /// Each request flag is set to true only after a successful request, so a request is sent once
    /// rather than every frame. A false result leaves the flag clear and the request is retried on
    /// the next frame.
    /// </summary>
    private void Update()
    {
        if (!SteamManager.Initialized)
            return;

        // Get info from Steam
        if (!m_bRequestedStats)
        {
            // Is Steam Loaded? if no, can't get stats, done
            if (!SteamManager.Initialized)
            {
                m_bRequestedStats = true;
                return;
            }

            // If yes, request our stats
            bool bSuccess = SteamUserStats.RequestCurrentStats();

            // This function should only return false if we weren't logged in, and we already checked that.
            // But handle it being false again anyway, just ask again later.
            m_bRequestedStats = bSuccess;
        }

        // Nothing below runs until the stats have loaded; otherwise SetStat would push unloaded
        // local values to the server.
        if (!m_bStatsValid)
            return;

        if (!m_bRequestedLeaderboardFame)
        {
            // Is Steam Loaded? if no, can't get stats, done
            if (!SteamManager.Initialized)
            {
                m_bRequestedLeaderboardFame = true;
                return;
            }

            // If yes, request our stats
            bool bSuccess = GetLeaderboard("Top Fame Score");

            // This function should only return false if we weren't logged in, and we already checked that.
            // But handle it being false again anyway, just ask again later.
            m_bRequestedLeaderboardFame = bSuccess;
        }

        // The download is also requested once, when the leaderboard is found. Its result
        // overwrites m_nFame with the player's stored leaderboard score.
        // valid leaderboard - let's download highest score by friends
        if (m_bLeaderboardFameValid && !m_bRequestedDownloadLeaderboardFame)
        {
            // Is Steam Loaded? if no, can't get stats, done
            if (!SteamManager.Initialized)
            {
                m_bRequestedDownloadLeaderboardFame = true;
                return;
            }

            // If yes, request download scores
            bool bSuccess = DownloadPlayerLeaderboardScore();

            // This function should only return false if we weren't logged in, and we already checked that.
            // But handle it being false again anyway, just ask again later.
            m_bRequestedDownloadLeaderboardFame = bSuccess;
        }


        // Check if player has achieved a new goal
        CheckAchievementConditions();

        // Store stats in the Steam database if necessary
        if (m_bStoreStats)
        {
            // already set any achievements in UnlockAchievement

            // set stats
            SteamUserStats.SetStat("TOTAL_GENERATIONS", m_nGenerations);
            SteamUserStats.SetStat("TOP_FAME", m_nFame);
            SteamUserStats.SetStat("ANY_BOSS_KILLED", m_nAnyBossKilled);
            SteamUserStats.SetStat("FINAL_BOSS_KILLED", m_nFinalBossKilled);
            SteamUserStats.SetStat("TOTAL_GOLD", m_nGold);
            SteamUserStats.SetStat("MONUMENT_BUILT", m_nMonumentBuilt);
            SteamUserStats.SetStat("TOTAL_WORLDS_VISITED", m_nTotalWorldsVisited);

            // Update user stats online
            bool bSuccess = SteamUserStats.StoreStats();
            // If this failed, we never sent anything to the server, try
            // again later.
            m_bStoreStats = !bSuccess;
        }
    }

    public override bool GetLeaderboard(string lbname)
    {
        // Descending sort, so the highest fame ranks first. FindOrCreate creates the board on
        // first use if it does not exist.
        SteamAPICall_t hSteamAPICall = SteamUserStats.FindOrCreateLeaderboard(lbname, ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending, ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric);
        LeaderboardFindResult.Set(hSteamAPICall);
        MonoBehaviour.print("FindOrCreateLeaderboard " + lbname + ", " + hSteamAPICall);

        return true;
    }

    protected bool UploadLeaderboardScore()
    {
        // ForceUpdate replaces the stored score even if it is lower.
        // CheckAndUpdateLeaderboardScore calls this only after newScore > m_nFame.
        SteamAPICall_t hSteamAPICall = SteamUserStats.UploadLeaderboardScore(m_SteamLeaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate, m_nFame, null, 0);

        LeaderboardScoreUploaded.Set(hSteamAPICall);
        MonoBehaviour.print("UploadLeaderboardScore(" + m_SteamLeaderboard + ", ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate, " + m_nFame + ", null, 0) - " + hSteamAPICall);

        return true;
    }

    protected bool DownloadPlayerLeaderboardScore()
    {
        // GlobalAroundUser with the range 0..0 asks for the current user's row only, so at most
        // one entry comes back.
        SteamAPICall_t hSteamAPICall = SteamUserStats.DownloadLeaderboardEntries(m_SteamLeaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser, 0, 0);

        LeaderboardScoresDownloaded.Set(hSteamAPICall);
        MonoBehaviour.print("DownloadLeaderboardEntries(" + m_SteamLeaderboard + ", ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser, 0, 0) - " + hSteamAPICall);

        return true;
    }

    /// <summary>
    /// Index 0 is the player's own row under the 0..0 request. Its score becomes the local best
    /// fame.
    /// </summary>
    protected void GetPlayerDownloadedLeaderboardEntry()
    {
        LeaderboardEntry_t leaderboard_entry;
        bool success =  SteamUserStats.GetDownloadedLeaderboardEntry(m_SteamLeaderboardEntries, 0, out leaderboard_entry, null, 0 );
        MonoBehaviour.print("GetDownloadedLeaderboardEntry("+ m_SteamLeaderboardEntries +", 0, out LeaderboardEntry, null, 0) - " + success
            + " -- " + leaderboard_entry.m_steamIDUser 
            + " -- gRank: " + leaderboard_entry.m_nGlobalRank
            + " -- score: " + leaderboard_entry.m_nScore
            + " -- details: " + leaderboard_entry.m_cDetails 
            + " -- " + leaderboard_entry.m_hUGC);
        //set score to local
        m_nFame = leaderboard_entry.m_nScore;

    }

    /// <summary>
    /// Does nothing until the leaderboard handle is valid. Example: best 120, new 150 gives m_nFame
    /// 150, stats marked for storing, and an upload; new 90 changes nothing.
    /// </summary>
    public override void CheckAndUpdateLeaderboardScore(int newScore)
    {
        if (!SteamManager.Initialized)
            return;

        if (m_bLeaderboardFameValid)
        {
            // Check Specific leaderboard condition
            MonoBehaviour.print("lb best: " + m_nFame + " vs new score: " + newScore);
            if (newScore > m_nFame)
            {
                m_nFame = newScore;
                m_bStoreStats = true;
                UploadLeaderboardScore();
            }
            
            // Check achievement column - after we are satisfied current score matches
            CheckAchievementConditions();
        }
    }

    //-----------------------------------------------------------------------------
    // Purpose: Whenever the user has opened the Steam Overlay
    //-----------------------------------------------------------------------------
    private void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
    {
        if (pCallback.m_bActive != 0)
        {
            Debug.Log("Steam Overlay has been activated");
        }
        else
        {
            Debug.Log("Steam Overlay has been closed");
        }
    }
    // leaderboards
    private void OnLeaderboardFindResult(LeaderboardFindResult_t pCallback, bool bIOFailure)
    {
        Debug.Log("[" + LeaderboardFindResult_t.k_iCallback + " - LeaderboardFindResult] - " + pCallback.m_hSteamLeaderboard + " -- " + pCallback.m_bLeaderboardFound);
        // On 0 the valid flag stays false. The request flag is already set, so Update does not
        // ask again and the download is never requested.
        if (pCallback.m_bLeaderboardFound != 0)
        {
            m_SteamLeaderboard = pCallback.m_hSteamLeaderboard;
            m_bLeaderboardFameValid = true;
        }
    }
    private void OnLeaderboardScoresDownloaded(LeaderboardScoresDownloaded_t pCallback, bool bIOFailure)
    {
        Debug.Log("[" + LeaderboardScoresDownloaded_t.k_iCallback + " - LeaderboardScoresDownloaded] - " + pCallback.m_hSteamLeaderboard + " -- " + pCallback.m_hSteamLeaderboardEntries + " -- " + pCallback.m_cEntryCount);
        m_SteamLeaderboardEntries = pCallback.m_hSteamLeaderboardEntries;
        // With zero entries (no score posted yet) m_nFame keeps the value loaded from the TOP_FAME
        // stat.
        if (pCallback.m_cEntryCount > 0)
        {
            m_bLeaderboardDownloadFameValid = true;
            GetPlayerDownloadedLeaderboardEntry();
        }
        else
        {
            Debug.Log("No entries found for this user!");
        }       
    }

    private void OnLeaderboardScoreUploaded(LeaderboardScoreUploaded_t pCallback, bool bIOFailure) {
        Debug.Log("[" + LeaderboardScoreUploaded_t.k_iCallback + " - LeaderboardScoreUploaded] - " + pCallback.m_bSuccess + " -- " + pCallback.m_hSteamLeaderboard + " -- " + pCallback.m_nScore + " -- " + pCallback.m_bScoreChanged + " -- " + pCallback.m_nGlobalRankNew + " -- " + pCallback.m_nGlobalRankPrevious);
    }

    protected override void UnlockAchievement(Platform.Achievement ach)
    {
        // The Achievement enum value indexes m_Achievements, so the enum order must match that
        // array.
        UnlockAchievement(m_Achievements[(int)ach]);
    }

    private void UnlockAchievement(Platform.Achievement_t achievement)
    {
        if (!SteamManager.Initialized)
            return;

        // SetAchievement only changes the local copy. It reaches the server when Update calls
        // StoreStats.
        achievement.m_bAchieved = true;

        // mark it down
        SteamUserStats.SetAchievement(achievement.m_eAchievementID.ToString());

        // Store stats end of frame
        m_bStoreStats = true;
    }

    private void OnUserStatsReceived(UserStatsReceived_t pCallback)
    {
        if (!SteamManager.Initialized)
            return;

        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            if (EResult.k_EResultOK == pCallback.m_eResult)
            {
                Debug.Log("Received stats and achievements from Steam\n");

                // The counters below are overwritten with the server's values, which discards
                // unsent local changes.
                m_bStatsValid = true;

                // load achievements
                foreach (Achievement_t ach in m_Achievements)
                {
                    // The enum member name is used as the Steam API name, so it must match
                    // exactly; a mismatch makes this return false.
                    bool ret = SteamUserStats.GetAchievement(ach.m_eAchievementID.ToString(), out ach.m_bAchieved);
                    if (ret)
                    {
                        ach.m_strName = SteamUserStats.GetAchievementDisplayAttribute(ach.m_eAchievementID.ToString(), "name");
                        ach.m_strDescription = SteamUserStats.GetAchievementDisplayAttribute(ach.m_eAchievementID.ToString(), "desc");
                    }
                    else
                    {
                        Debug.LogWarning("SteamUserStats.GetAchievement failed for Achievement " + ach.m_eAchievementID + "\nIs it registered in the Steam Partner site?");
                    }
                }

                // load stats
                SteamUserStats.GetStat("TOTAL_GENERATIONS", out m_nGenerations);
                // Seeds m_nFame; the leaderboard download may replace it later.
                SteamUserStats.GetStat("TOP_FAME", out m_nFame);
                SteamUserStats.GetStat("ANY_BOSS_KILLED", out m_nAnyBossKilled);
                SteamUserStats.GetStat("FINAL_BOSS_KILLED", out m_nFinalBossKilled);
                SteamUserStats.GetStat("TOTAL_GOLD", out m_nGold);
                SteamUserStats.GetStat("MONUMENT_BUILT", out m_nMonumentBuilt);
                SteamUserStats.GetStat("TOTAL_WORLDS_VISITED", out m_nTotalWorldsVisited);

            }
            else
            {
                Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
            }
        }
    }

    private void OnUserStatsStored(UserStatsStored_t pCallback)
    {
        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            if (EResult.k_EResultOK == pCallback.m_eResult)
            {
                Debug.Log("StoreStats - success");
            }
            else if (EResult.k_EResultInvalidParam == pCallback.m_eResult)
            {
                // One or more stats we set broke a constraint. They've been reverted,
                // and we should re-iterate the values now to keep in sync.
                Debug.Log("StoreStats - some failed to validate");
       
                // Fake up a callback here so that we re-load the values.
                UserStatsReceived_t callback = new UserStatsReceived_t();
                // Must equal m_GameID, or OnUserStatsReceived ignores the callback.
                callback.m_eResult = EResult.k_EResultOK;
                callback.m_nGameID = (ulong)m_GameID;
                OnUserStatsReceived(callback);
            }
            else
            {
                Debug.Log("StoreStats - failed, " + pCallback.m_eResult);
            }
        }
    }

    private void OnAchievementStored(UserAchievementStored_t pCallback)
    {
        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            // m_nMaxProgress 0 marks a full unlock; a nonzero value is a progress update.
            if (0 == pCallback.m_nMaxProgress)
            {
                Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
            }
            else
            {
                Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
            }
        }
    }
}
