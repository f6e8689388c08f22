/*
 * Checks the platform layer of the desktop build: the menu starts the Steam platform, and its
 * stats, achievements and leaderboard calls are observed through the run's output and the static
 * SteamUserStats state. One test drives game milestones through debug keys and direct calls, then
 * counts unlock and StoreStats lines. The other uploads the hero's fame at death, reads it back
 * after a restart, and confirms that a lower score is not uploaded. Count matches literal text, so
 * a line written twice is caught.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Steamworks;
using UnityEngine;
using Xunit;

public class PlatformTests
{
    /// <summary>
    /// Leaderboard name, used both in the log lines and as the key into LeaderboardScores.
    /// </summary>
    const string Board = "Top Fame Score";
    /// <summary>
    /// Debug key that adds money; it is pressed until the wanted amount is reached.
    /// </summary>
    const string Money = "key LeftControl+LeftAlt+M";

    static int Count(string text, string what)
    {
        // Escape makes the pattern literal, so the apostrophes and dots in achievement lines match
        // only themselves; matches do not overlap.
        return Regex.Matches(text, Regex.Escape(what)).Count;
    }

    [Fact]
    public void TheMenuSwitchesOnSteamWhoseButtonsCallThePlatform()
    {
        using (var run = new GameRun())
        {
            // Only the Steam platform object is present in the scene, and Platform.Instance has
            // that type.
            string shown = run.Do("wait 0.5", "show");
            Assert.Contains("SteamPlatform", shown);
            Assert.DoesNotContain("iOSPlatform", shown);
            Assert.DoesNotContain("AndroidPlatform", shown);
            Assert.IsType<SteamPlatform>(Platform.Instance);
            Assert.Contains("Received stats and achievements from Steam", run.Output);
            Assert.Contains("FindOrCreateLeaderboard " + Board, run.Output);
            Assert.Contains("No entries found for this user!", run.Output);

            // The options panel has no leaderboard button here, and the achievements button must
            // not write any error or exception.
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
        using (var run = new GameRun())
        {
            GameManager game = run.NewGame();
            World world = (World)game.World;
            WorldArea volcano = world.WorldAreas[5];
            ((DoomTower)volcano.FindNodes(NodeType.DoomTower)[0]).GenerationsToDoom = 4;
            // Money reaches at least 19000, three generations pass and one area is checked off;
            // the half second after that shows no successful store.
            while (game.Player.Money < 19000)
                run.Do(Money);
            for (int i = 0; i < 3; i++)
                game.AdvanceGeneration();
            world.VisitAllWorldsQuest.OnItemChecked(world.WorldAreas[1]);
            Assert.Equal(0, Count(run.Do("wait 0.5"), "StoreStats - success"));

            // One more money press and one more generation, together with the monument, the two
            // boss kills and the visit of every area, reach the thresholds.
            run.Do(Money);
            game.AdvanceGeneration();
            WorldArea forest = world.WorldAreas[1];
            forest.PlaceNode(NodeType.Monument, forest.FindNodes(NodeType.BuildLocation)[0].WorldAreaCoords);
            foreach (WorldArea area in new[] { world.WorldAreas[2], volcano })
                area.Boss.OnLifespanReached(area.Boss.Life);
            foreach (WorldArea area in world.WorldAreas)
                world.VisitAllWorldsQuest.OnItemChecked(area);
            run.Do("wait 1");
            // A second wait after the first logs no StoreStats, so storing does not repeat.
            Assert.Equal(0, Count(run.Do("wait 1"), "StoreStats"));
            // Each achievement must be reported as unlocked exactly once, and exactly six are
            // held.
            foreach (string achievement in new[] { "ACH_GENERATIONS_TIER_1", "ACH_GOLD_TIER_1", "ACH_QUEST_ALL_WORLDS", "ACH_QUEST_BOSS", "ACH_QUEST_END_BOSS", "ACH_QUEST_MONUMENT" })
                Assert.Equal(1, Count(run.Output, "Achievement '" + achievement + "' unlocked!"));
            Assert.Equal(6, SteamUserStats.Achievements.Count);
            // TOTAL_GOLD follows the player's current money.
            Assert.Equal(game.Player.Money, SteamUserStats.Stats["TOTAL_GOLD"]);
            Assert.Equal(5, SteamUserStats.Stats["TOTAL_GENERATIONS"]);
            Assert.Equal(6, SteamUserStats.Stats["TOTAL_WORLDS_VISITED"]);
            Assert.Equal(1, SteamUserStats.Stats["MONUMENT_BUILT"]);

            // After the restart nothing is stored again, and the generation count comes back as 5.
            run.Restart();
            Assert.Equal(0, Count(run.Do("wait 1"), "StoreStats"));
            Assert.Equal(5, Platform.Instance.m_nGenerations);
        }
    }

    // Ages the hero to death with the debug key.
    static void Die(GameRun run, Player player)
    {
        // Presses the aging key until the hero is Dead; the half-second wait lets the death's
        // uploads reach the log.
        while (!player.Dead)
            run.Do("key LeftControl+LeftAlt+LeftShift+L");
        run.Do("wait 0.5");
    }

    [Fact]
    public void TheHerosDeathUploadsItsFameAndTheOwnEntryDownloadsBack()
    {
        using (var run = new GameRun())
        {
            Player player = run.NewGame(0).Player;
            // Fame is raised to at least 2000, which reaches the first fame tier but not the
            // second, as the asserts show.
            while (player.Fame < 2000)
                run.Do("key LeftControl+LeftAlt+V");
            // Fame is cast to int, the form in which the board and the stat hold it.
            int fame = (int)player.Fame;
            Die(run, player);
            Assert.Equal(fame, SteamUserStats.LeaderboardScores[Board]);
            Assert.Equal(fame, SteamUserStats.Stats["TOP_FAME"]);
            Assert.Contains("ACH_FAME_TIER_1", SteamUserStats.Achievements);
            Assert.DoesNotContain("ACH_FAME_TIER_2", SteamUserStats.Achievements);

            // A new start forgets what the last one held in memory and reads the stored file back.
            SteamUserStats.Reset();
            run.Restart();
            // On start the platform downloads the user's own entry, logs its score and keeps it in
            // m_nFame.
            Assert.Contains("score: " + fame, run.Do("wait 0.5"));
            Assert.Equal(fame, Platform.Instance.m_nFame);

            player = run.NewGame(1).Player;
            // The log length is taken so that only lines from the second death are examined.
            int start = run.Output.Length;
            Die(run, player);
            string second = run.Output.Substring(start);
            // The second hero's score does not beat the stored best: the comparison is logged,
            // nothing is uploaded or unlocked, and the board keeps the first score.
            Assert.Contains("lb best: " + fame + " vs new score: " + player.Fame, second);
            Assert.DoesNotContain("UploadLeaderboardScore", second);
            Assert.DoesNotContain("unlocked", second);
            Assert.Equal(fame, SteamUserStats.LeaderboardScores[Board]);
        }
    }
}
