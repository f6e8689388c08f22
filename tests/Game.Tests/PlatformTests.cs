using System.Linq;
using System.Text.RegularExpressions;
using Steamworks;
using UnityEngine;
using Xunit;

public class PlatformTests
{
    const string Board = "Top Fame Score";

    static int Count(string text, string what)
    {
        return Regex.Matches(text, Regex.Escape(what)).Count;
    }

    [Fact]
    public void TheMenuSwitchesOnSteamWhoseButtonsCallThePlatform()
    {
        SteamUserStats.Reset();
        using (var run = new GameRun())
        {
            string shown = run.Do("wait 0.5", "show");
            Assert.Contains("SteamPlatform", shown);
            Assert.DoesNotContain("iOSPlatform", shown);
            Assert.DoesNotContain("AndroidPlatform", shown);
            Assert.IsType<SteamPlatform>(Platform.Instance);
            Assert.Contains("Received stats and achievements from Steam", run.Output);
            Assert.Contains("FindOrCreateLeaderboard " + Board, run.Output);
            Assert.Contains("No entries found for this user!", run.Output);

            string buttons = run.Do("wait 1", "click Canvas/Start Button Group/Start Button", "wait 1.5", "click Canvas/Settings Button", "wait 1.5", "show Canvas/Main Buttons");
            Assert.DoesNotContain("LeaderBoard", buttons);
            string clicked = run.Do("click Canvas/Main Buttons/Achievements Button", "wait 0.5");
            Assert.DoesNotContain("Error", clicked);
            Assert.DoesNotContain("Exception", clicked);
        }
    }

    [Fact]
    public void EachThresholdUnlocksItsAchievementOnceAndTheStatsAreStored()
    {
        SteamUserStats.Reset();
        using (var run = new GameRun())
        {
            run.Do("wait 0.5");
            Platform platform = Platform.Instance;
            platform.m_nGold = 19999;
            platform.m_nGenerations = 4;
            Assert.Equal(0, Count(run.Do("wait 0.5"), "StoreStats - success"));

            platform.m_nGold = 20000;
            platform.m_nGenerations = 5;
            platform.m_nAnyBossKilled = 1;
            platform.m_nFinalBossKilled = 1;
            platform.m_nMonumentBuilt = 1;
            platform.m_nTotalWorldsVisited = 6;
            string stored = run.Do("wait 1");
            Assert.Equal(1, Count(stored, "StoreStats - success"));
            Assert.Equal(6, Count(stored, "' unlocked!"));
            Assert.Equal(new[] { "ACH_GENERATIONS_TIER_1", "ACH_GOLD_TIER_1", "ACH_QUEST_ALL_WORLDS", "ACH_QUEST_BOSS", "ACH_QUEST_END_BOSS", "ACH_QUEST_MONUMENT" }, SteamUserStats.Achievements.OrderBy(a => a));
            Assert.Equal(20000, SteamUserStats.Stats["TOTAL_GOLD"]);
            Assert.Equal(5, SteamUserStats.Stats["TOTAL_GENERATIONS"]);
            Assert.Equal(6, SteamUserStats.Stats["TOTAL_WORLDS_VISITED"]);

            run.Restart();
            Assert.Equal(0, Count(run.Do("wait 1"), "StoreStats"));
            Assert.Equal(20000, Platform.Instance.m_nGold);
        }
    }

    [Fact]
    public void TheFameGoesToTheLeaderboardAndTheOwnEntryComesBack()
    {
        SteamUserStats.Reset();
        using (var run = new GameRun())
        {
            run.Do("wait 0.5");
            Platform.Instance.CheckAndUpdateLeaderboardScore(2500);
            run.Do("wait 0.5");
            Assert.Equal(2500, SteamUserStats.LeaderboardScores[Board]);
            Assert.Equal(2500, SteamUserStats.Stats["TOP_FAME"]);
            Assert.Contains("ACH_FAME_TIER_1", SteamUserStats.Achievements);
            Assert.DoesNotContain("ACH_FAME_TIER_2", SteamUserStats.Achievements);

            Platform.Instance.CheckAndUpdateLeaderboardScore(900);
            run.Do("wait 0.5");
            Assert.Equal(2500, SteamUserStats.LeaderboardScores[Board]);

            run.Restart();
            Assert.Contains("score: 2500", run.Do("wait 0.5"));
            Assert.Equal(2500, Platform.Instance.m_nFame);
        }
    }
}
