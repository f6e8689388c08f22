/*
 * Covers the quest system in a running game: the quest book opened with Q, completion from the
 * world events each quest watches, the toast and fame paid on completion, resets on a new
 * generation, saving and loading, and the tutorial's path into the game world. Tests trigger
 * events directly on world objects, such as clearing a node, ending a boss's lifespan or checking
 * an area off a list. AssertPaid then confirms completion, the total count, the toast and the
 * return of control to the player. World areas are indexed in the page order that
 * AssertGameWorldStarted checks, Meadow first.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class QuestTests
{
    /// <summary>
    /// Paths of the quest book and the toast popup under the HUD canvas.
    /// </summary>
    const string Book = "HUDCanvas/QuestsWindow";
    const string Toaster = "HUDCanvas/Toaster";

    /// <summary>
    /// Reads the current game's world on every use, so it follows the new instance after a restart
    /// and Continue.
    /// </summary>
    static World GameWorld
    {
        get { return (World)GameManager.Instance.World; }
    }

    static Quest AreaQuest(int area, string nameKey)
    {
        // First throws when the area has no quest with that name key.
        return GameWorld.WorldAreas[area].Quests.First(q => q.NameKey == nameKey);
    }

    // The quest is paid for once the game waits for the player again.
    static void AssertPaid(GameRun run, Quest quest, int totalQuests)
    {
        // totalQuests is the game's count of completed quests after this one, for example 2 when
        // the discovery quest was paid before.
        Assert.True(quest.Complete);
        Assert.Equal(totalQuests, GameManager.Instance.TotalQuests);
        // Half a second lets the toast appear; it must carry the completion title and the quest's
        // name.
        string toast = run.Do("wait 0.5", "show " + Toaster);
        Assert.Contains("Title_Text \"Quest Complete!\"", toast);
        Assert.Contains("\"" + quest.GetName() + "\"", toast);
        // The object returned by WaitForPlayer must report that it waits for the player's move, so
        // the toast did not leave the turn blocked.
        Assert.True(run.WaitForPlayer().WaitingForPlayerMove());
    }

    // The fame panel's quest pip counts the quests with news the player has not clicked yet.
    static void AssertNewInfoCounted()
    {
        QuestManager quests = GameManager.Instance.QuestManager;
        // The pip count is compared against a recount over all quests, so a counter that falls out
        // of step fails the test.
        Assert.Equal(GameRun.Quests().Count(q => q.NewInfo), quests.NewInfoCount);
    }

    [Fact]
    public void QOpensTheBookOnThePlayersAreaAndAClickShowsTheQuest()
    {
        using (var run = GameRun.StartNewGame())
        {
            // The map opened shows the ruins, so their quests are discovered, each under its own number.
            Assert.Contains("Text \"Meadow Quests\"", run.Do("key LeftControl+LeftAlt+C", "key Q", "wait 1", "show " + Book + "/Content/TopRow"));
            Assert.Contains("Title \"Ancient Treasure 2\"", run.Do("show " + Book + "/Content/QuestPages/Meadow Quests"));
            // Left from the Meadow reaches the World page; there the left arrow is hidden, so
            // showing it reports an error.
            Assert.Contains("Text \"World Quests\"", run.Do("click " + Book + "/MiddleRow/LeftArrow", "show " + Book + "/Content/TopRow"));
            Assert.Contains("Error", run.Do("show " + Book + "/MiddleRow/LeftArrow"));

            // Clicking the first world quest shows its description with progress 1 of 6, and
            // afterwards the pip count must still match the quests with news.
            run.Do("click " + Book + "/Content/QuestPages/World Quests/Row1/QuestView(Clone)");
            Assert.Contains("\"Set foot in every area of the world. (1/6)\"", run.Do("show " + Book + "/QuestInfoFooter"));
            AssertNewInfoCounted();
            // Two rights from World pass the Meadow and reach the Forest page, where no quest is
            // selected.
            Assert.Contains("Text \"Forest Quests\"", run.Do("click " + Book + "/MiddleRow/RightArrow", "click " + Book + "/MiddleRow/RightArrow", "show " + Book + "/Content/TopRow"));
            Assert.Contains("\"Select a quest.\"", run.Do("show " + Book + "/QuestInfoFooter"));

            // A second Q closes the book, so showing it reports an error.
            Assert.Contains("Error", run.Do("key Q", "wait 1", "show " + Book));
        }
    }

    [Fact]
    public void DiscoveringTheStartAreaPaysItsQuestWithAToast()
    {
        using (var run = new GameRun())
        {
            // The toast shows before the player may move.
            run.Play(1, 1);
            // 1.7 seconds covers the load and the toast.
            run.Do("wait 1.7");
            Quest quest = AreaQuest(0, "Quests/Discover World");
            AssertPaid(run, quest, 1);
            // The discovery quest is the first one paid, so fame equals its reward alone.
            Assert.Equal(quest.FameReward, GameManager.Instance.Player.Fame);
        }
    }

    [Fact]
    public void BuildingAMonumentCompletesTheForestsQuest()
    {
        using (var run = GameRun.StartNewGame())
        {
            WorldArea forest = GameWorld.WorldAreas[1];
            // The monument is placed on the forest's first build location.
            forest.PlaceNode(NodeType.Monument, forest.FindNodes(NodeType.BuildLocation)[0].WorldAreaCoords);
            AssertPaid(run, AreaQuest(1, "Quests/Build A Monument"), 2);
        }
    }

    [Fact]
    public void ClearingEverySandCompletesTheDesertsQuest()
    {
        using (var run = GameRun.StartNewGame())
        {
            Quest quest = AreaQuest(2, "Quests/Clear Sand");
            var sands = GameWorld.WorldAreas[2].FindNodes(NodeType.Sand);
            // Every sand but the first is cleared; with 4 sands the description ends in (3/4), and
            // the quest stays open until the last sand is cleared.
            foreach (Node sand in sands.Skip(1))
                sand.GetComponent<NodeClearedHandler>().Cleared = true;
            Assert.False(quest.Complete);
            Assert.EndsWith("(" + (sands.Count - 1) + "/" + sands.Count + ")", quest.GetDescription());
            sands[0].GetComponent<NodeClearedHandler>().Cleared = true;
            AssertPaid(run, quest, 2);
        }
    }

    [Fact]
    public void KillingTheDesertBossChecksItOffTheWorldsBossList()
    {
        using (var run = GameRun.StartNewGame())
        {
            Character boss = GameWorld.WorldAreas[2].Boss;
            // Ending the boss's lifespan pays its area quest, and the world's boss list reads 1 of
            // 6.
            boss.OnLifespanReached(boss.Life);
            AssertPaid(run, AreaQuest(2, "Quests/Kill Boss"), 2);
            Assert.EndsWith("(1/6)", GameWorld.KillAllBossesQuest.GetDescription());
        }
    }

    [Fact]
    public void ABorderPathTakesThePlayerIntoTheNextAreaAndTheLastVisitCompletesTheVisitQuest()
    {
        using (var run = GameRun.StartNewGame())
        {
            ChecklistQuest quest = GameWorld.VisitAllWorldsQuest;
            // Checks off every area from the Desert on; the Meadow already counts, so only the
            // Forest is left.
            foreach (WorldArea area in GameWorld.WorldAreas.Skip(2))
                quest.OnItemChecked(area);
            Assert.False(quest.Complete);

            // The player steps from beside the Meadow's border path onto it, and crosses to the Forest.
            WorldArea meadow = GameWorld.WorldAreas[0];
            BorderPath path = meadow.FindNodes<BorderPath>()[0];
            Player player = GameManager.Instance.Player;
            // Takes a neighbour of the path that is not a border and is open to the player,
            // uncovers it, places the player there directly and refreshes the moves so that the
            // key toward the path is accepted.
            Node beside = meadow.GetNeighbors(path).First(n => n.type != NodeType.Border && n.CharacterCanMoveTo(player));
            meadow.OpenNeighbors(beside.WorldAreaCoords);
            player.HostNode.RemoveCharacter(player);
            beside.AddCharacter(player, true, true);
            player.Controller.RefreshPossibleMoves();
            // One key steps onto the path, which carries the player to its destination in the
            // Forest; the Forest becomes discovered and the destination stays clouded on the
            // Meadow's map.
            run.Do(GameRun.KeyTowards(path), "wait 1");
            Assert.Same(GameWorld.WorldAreas[1], player.HostWorldArea);
            Assert.Same(path.Destination, player.HostNode);
            Assert.True(GameWorld.WorldAreas[1].IsDiscovered);
            Assert.False(meadow.Clouds.IsOpen(path.Destination.WorldAreaCoords));
            // The Forest was the last area on the list, so the visit quest pays.
            AssertPaid(run, quest, 2);
        }
    }

    [Fact]
    public void ANewGenerationResetsTheQuestsThatAreNotOneTime()
    {
        using (var run = GameRun.StartNewGame())
        {
            Quest forests = AreaQuest(0, "Quests/Clear Forests");
            foreach (Node forest in GameWorld.WorldAreas[0].FindNodes(NodeType.Forest))
                forest.GetComponent<NodeClearedHandler>().Cleared = true;
            // Clearing every Meadow forest pays the quest as the second completion after
            // discovery.
            AssertPaid(run, forests, 2);

            // What choosing a mate in a town does.
            GameManager.Instance.AdvanceGeneration();
            // The forest quest resets to 0 of all forests, while the discovery quest, the visit
            // list and the total stay as they were.
            Assert.False(forests.Complete);
            Assert.EndsWith("(0/" + GameWorld.WorldAreas[0].FindNodes(NodeType.Forest).Count + ")", forests.GetDescription());
            Assert.True(AreaQuest(0, "Quests/Discover World").Complete);
            Assert.EndsWith("(1/6)", GameWorld.VisitAllWorldsQuest.GetDescription());
            Assert.Equal(2, GameManager.Instance.TotalQuests);
        }
    }

    static string DescribeQuests()
    {
        QuestManager quests = GameManager.Instance.QuestManager;
        // Each line holds the name, three flags and the description, and the last line holds the
        // new-info count, so any change after reload shows as a string difference.
        return string.Join("\n", GameRun.Quests().Select(q => q.GetName() + " " + q.Discovered + q.Complete + q.NewInfo + " " + q.GetDescription())) + "\n" + quests.NewInfoCount;
    }

    [Fact]
    public void QuestsSurviveSaveAndLoad()
    {
        using (var run = GameRun.StartNewGame())
        {
            GameWorld.WorldAreas[0].FindNodes(NodeType.Forest)[0].GetComponent<NodeClearedHandler>().Cleared = true;
            Character boss = GameWorld.WorldAreas[2].Boss;
            boss.OnLifespanReached(boss.Life);
            // The state is captured after the turn settles, so the payouts are included.
            run.WaitForPlayer();
            string before = DescribeQuests();

            run.Restart();
            // Continue loads the saved game, whose quests must match the snapshot exactly.
            run.Continue();
            Assert.Equal(before, DescribeQuests());
            QuestManager quests = GameManager.Instance.QuestManager;
            // Looking up the quest's index and then the quest at that index must give back the
            // same object.
            Assert.Same(GameWorld.VisitAllWorldsQuest, quests.GetQuestAt(quests.GetQuestIndex(GameWorld.VisitAllWorldsQuest)));
            Assert.Contains("Text \"Meadow Quests\"", run.Do("key Q", "wait 1", "show " + Book + "/Content/TopRow"));
            Assert.Contains("Text \"World Quests\"", run.Do("click " + Book + "/MiddleRow/LeftArrow", "show " + Book + "/Content/TopRow"));

            // The living forest boss is still the target of its quest.
            Character forestBoss = GameWorld.WorldAreas[1].Boss;
            // Single throws unless exactly one kill quest targets the loaded forest boss.
            KillQuest quest = GameRun.Quests().OfType<KillQuest>().Single(q => q.Target == forestBoss);
            forestBoss.OnLifespanReached(forestBoss.Life);
            Assert.True(quest.Complete);
        }
    }

    // A town's hero, a mate and a boss who died are saved while they stand and left out once gone, so the game loads.
    [Fact]
    public void AGameWhereCharactersDiedSavesAndLoads()
    {
        using (var run = GameRun.StartNewGame())
        {
            var towns = GameWorld.WorldAreas.SelectMany(a => a.FindNodes<Town>()).ToList();
            // Sets lifespan to 0 for a town's hero owner, a mate and the desert boss.
            foreach (Character dying in new[] { towns.First(t => t.Owner is Hero).Owner, towns.First(t => t.Mates.Count > 0).Mates[0], GameWorld.WorldAreas[2].Boss })
                dying.Life.Lifespan = 0;
            Player player = GameManager.Instance.Player;
            Node start = player.HostNode;
            Node beside = player.HostWorldArea.GetNeighbors(start).First(n => n.CharacterCanMoveTo(player));
            run.WaitForPlayer();
            // Moves out and back so that turns pass with the dying characters before the restart.
            run.Do(GameRun.KeyTowards(beside));
            run.WaitForPlayer();
            run.Do(GameRun.KeyTowards(start));
            run.WaitForPlayer();

            run.Restart();
            run.Continue();
            // A failed load would log Game Failed and leave the player without a turn.
            Assert.DoesNotContain("Game Failed", run.Output);
            Assert.True(GameManager.Instance.WaitingForPlayerMove());
        }
    }

    [Fact]
    public void DyingInTheTutorialNeitherSavesNorKeepsTheTutorialFlag()
    {
        using (var run = GameRun.StartNewGame(1, true))
        {
            Player player = GameManager.Instance.Player;
            // Ending the hero's lifespan in the tutorial: after six seconds the menu scene 0 is
            // back, the tutorial flag is cleared and slot 1 has no save.
            player.OnLifespanReached(player.Life);
            run.Do("wait 6");
            Assert.Equal(0, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
            Assert.False(GameControl.Instance.Tutorial);
            Assert.False(SaveLoadManager.SaveFileExists(1));
        }
    }

    // After the tutorial: the game world with the game's quest pages, no tutorial state left over.
    static void AssertGameWorldStarted(GameRun run)
    {
        Assert.Contains("Title \"TUTORIAL COMPLETE!\"", run.Do("show HUDCanvas/MessageBox"));
        // Button 0 on the completion box continues into the game world.
        run.Do("click HUDCanvas/MessageBox/MessageBox/Buttons/Button 0");
        run.WaitForPlayer();
        Assert.False(GameControl.Instance.Tutorial);
        Assert.Same(GameWorld.WorldAreas[0], GameManager.Instance.PlayerHostWorldArea);
        Transform pages = GameManager.Instance.QuestManager.QuestsWindow.transform.Find("Content").Find("QuestPages");
        // The pages come in this order: World first, then the six areas.
        Assert.Equal(new[] { "World", "Meadow", "Forest", "Desert", "Swamp", "Island", "Volcano" },
            Enumerable.Range(0, pages.childCount).Select(i => pages.GetChild(i).name.Replace(" Quests", "")));
        AssertNewInfoCounted();
        // Slot 1 has a save once the game world starts, unlike during the tutorial.
        Assert.True(SaveLoadManager.SaveFileExists(1));
    }

    [Fact]
    public void TheTutorialLeadsToTheRuinAndHomeAndOutIntoTheGameWorld()
    {
        using (var run = GameRun.StartNewGame(1, true))
        {
            Assert.True(GameControl.Instance.Tutorial);
            var world = (TutorialWorld)GameManager.Instance.World;
            Node start = GameManager.Instance.Player.HostNode;
            // Left at the start does not move the player, and the toast shows the way.
            Assert.Contains("\"Follow the arrow to the ruin.\"", run.Do("key LeftArrow", "wait 1", "show " + Toaster));
            Assert.Same(start, GameManager.Instance.Player.HostNode);

            // Two downs reach the ruin, which announces a new quest and then a box about quests;
            // after that box, one more down collects the idol.
            run.Do("key DownArrow", "wait 2", "key DownArrow", "wait 0.5");
            Assert.Contains("\"New Quest!\"", run.Do("show " + Toaster));
            Assert.Contains("Title \"Quests\"", run.Do("wait 3", "show HUDCanvas/MessageBox"));
            run.Do("click HUDCanvas/MessageBox/MessageBox/Buttons/Button 0", "wait 3", "key DownArrow", "wait 3");
            Assert.Contains(GameManager.Instance.Player.Equipment, e => e != null && e.Type == EquipmentType.Idol);

            // Three ups lead home and pay the tutorial's first quest, with no save yet.
            run.Do("key UpArrow", "wait 2", "key UpArrow", "wait 2", "key UpArrow", "wait 0.5");
            AssertPaid(run, world.WorldAreas[0].Quests[0], 1);
            Assert.False(SaveLoadManager.SaveFileExists(1));

            // Three rights lead out of the tutorial into the game world.
            run.Do("key RightArrow", "wait 2", "key RightArrow", "wait 2", "key RightArrow", "wait 3");
            AssertGameWorldStarted(run);
        }
    }

    [Fact]
    public void SkippingTheTutorialStartsTheGameWorld()
    {
        using (var run = GameRun.StartNewGame(1, true))
        {
            // The skip button leads to the same completion box and the same game world state.
            run.Do("click HUDCanvas/SkipTutorialButton", "wait 1");
            AssertGameWorldStarted(run);
        }
    }
}
