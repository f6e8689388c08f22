using System.Linq;
using UnityEngine;
using Xunit;

public class QuestTests
{
    const string Fade = "wait 1.5";
    const string Book = "HUDCanvas/QuestsWindow";
    const string Toaster = "HUDCanvas/Toaster";

    // Option 1 of the empty slot's box is a new game, 2 the tutorial.
    static GameRun Start(int option)
    {
        var run = new GameRun();
        run.Do(Fade, "click Canvas/Start Button Group/Start Button", Fade, "click Canvas/Game Slots/Slot 1/Play Button",
            "click MessageBox/MessageBox/Buttons/Button " + option, "wait 0.2");
        return run;
    }

    static World GameWorld
    {
        get { return (World)GameManager.Instance.World; }
    }

    static Quest AreaQuest(int area, string nameKey)
    {
        return GameWorld.WorldAreas[area].Quests.First(q => q.NameKey == nameKey);
    }

    // The quest is paid for once the game waits for the player again.
    static void AssertPaid(GameRun run, Quest quest, int totalQuests)
    {
        Assert.True(quest.Complete);
        Assert.Equal(totalQuests, GameManager.Instance.TotalQuests);
        string toast = run.Do("wait 0.5", "show " + Toaster);
        Assert.Contains("Title_Text \"Quest Complete!\"", toast);
        Assert.Contains("\"" + quest.GetName() + "\"", toast);
        run.Do("wait 4");
        Assert.True(GameManager.Instance.WaitingForPlayerMove());
    }

    [Fact]
    public void QOpensTheBookOnThePlayersAreaAndAClickShowsTheQuest()
    {
        using (var run = Start(1))
        {
            run.Do("wait 6");
            Assert.Contains("Text \"Meadow Quests\"", run.Do("key Q", "wait 1", "show " + Book + "/Content/TopRow"));
            Assert.Contains("Text \"World Quests\"", run.Do("click " + Book + "/MiddleRow/LeftArrow", "show " + Book + "/Content/TopRow"));
            Assert.Contains("Error", run.Do("show " + Book + "/MiddleRow/LeftArrow"));

            run.Do("click " + Book + "/Content/QuestPages/World Quests/Row1/QuestView(Clone)");
            Assert.Contains("\"Set foot in every area of the world. (1/6)\"", run.Do("show " + Book + "/QuestInfoFooter"));
            Assert.Contains("Text \"Forest Quests\"", run.Do("click " + Book + "/MiddleRow/RightArrow", "click " + Book + "/MiddleRow/RightArrow", "show " + Book + "/Content/TopRow"));
            Assert.Contains("\"Select a quest.\"", run.Do("show " + Book + "/QuestInfoFooter"));

            Assert.Contains("Error", run.Do("key Q", "wait 1", "show " + Book));
        }
    }

    [Fact]
    public void DiscoveringTheStartAreaPaysItsQuestWithAToast()
    {
        using (var run = Start(1))
        {
            Quest quest = AreaQuest(0, "Quests/Discover World");
            run.Do("wait 1.5");
            AssertPaid(run, quest, 1);
            Assert.Equal(quest.FameReward, GameManager.Instance.Player.Fame);
        }
    }

    [Fact]
    public void BuildingAMonumentCompletesTheForestsQuest()
    {
        using (var run = Start(1))
        {
            run.Do("wait 6");
            WorldArea forest = GameWorld.WorldAreas[1];
            forest.PlaceNode(NodeType.Monument, forest.FindNodes(NodeType.BuildLocation)[0].WorldAreaCoords);
            AssertPaid(run, AreaQuest(1, "Quests/Build A Monument"), 2);
        }
    }

    [Fact]
    public void ClearingEverySandCompletesTheDesertsQuest()
    {
        using (var run = Start(1))
        {
            run.Do("wait 6");
            Quest quest = AreaQuest(2, "Quests/Clear Sand");
            var sands = GameWorld.WorldAreas[2].FindNodes(NodeType.Sand);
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
        using (var run = Start(1))
        {
            run.Do("wait 6");
            Character boss = GameWorld.WorldAreas[2].Boss;
            boss.OnLifespanReached(boss.Life);
            AssertPaid(run, AreaQuest(2, "Quests/Kill Boss"), 2);
            Assert.EndsWith("(1/6)", GameWorld.KillAllBossesQuest.GetDescription());
        }
    }

    [Fact]
    public void VisitingEveryAreaCompletesTheVisitQuest()
    {
        using (var run = Start(1))
        {
            run.Do("wait 6");
            ChecklistQuest quest = GameWorld.VisitAllWorldsQuest;
            // What each border path does as the player crosses it.
            foreach (WorldArea area in GameWorld.WorldAreas)
                quest.OnItemChecked(area);
            AssertPaid(run, quest, 2);
        }
    }
}
