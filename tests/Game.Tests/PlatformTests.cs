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

    // From the title to a new game in slot 0.
    static void NewGame(GameRun run)
    {
        run.Do("wait 1.5", "click Canvas/Start Button Group/Start Button", "wait 1.5", "click Canvas/Game Slots/Slot 0/Play Button", "click MessageBox/MessageBox/Buttons/Button 1", "wait 1");
    }

    static void Press(GameRun run, string keys, int times)
    {
        for (int i = 0; i < times; i++)
            run.Do("key " + keys);
    }

    [Fact]
    public void EachThresholdUnlocksItsAchievementOnceAndTheStatsAreStored()
    {
        SteamUserStats.Reset();
        using (var run = new GameRun())
        {
            NewGame(run);
            Press(run, "LeftControl+LeftAlt+M", 19);
            Platform platform = Platform.Instance;
            platform.m_nGenerations = 4;
            Assert.Equal(0, Count(run.Do("wait 0.5"), "StoreStats - success"));

            Press(run, "LeftControl+LeftAlt+M", 1);
            platform.m_nGenerations = 5;
            platform.m_nAnyBossKilled = 1;
            platform.m_nFinalBossKilled = 1;
            platform.m_nMonumentBuilt = 1;
            platform.m_nTotalWorldsVisited = 6;
            string stored = run.Do("wait 1");
            Assert.Equal(1, Count(stored, "StoreStats - success"));
            Assert.Equal(6, Count(run.Output, "' unlocked!"));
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
