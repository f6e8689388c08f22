/*
 * Checks that a new game started with StartNewGame(0) builds six named areas, each fully filled
 * with nodes and holding towns, quests and border paths. It also checks that the player starts in
 * a first-area town with only nearby fog open, and that saving and then loading rebuilds the same
 * world. Describe turns every area into one string, so the two worlds can be compared as text.
 * Each test runs inside a GameRun that is disposed at its end; the save test restarts that run and
 * continues from slot 0.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests
{
    /// <summary>
    /// Walks x in the outer loop and y in the inner one, so Describe lists cells in a fixed order
    /// for areas of the same size.
    /// </summary>
    static IEnumerable<Coords> Cells(WorldArea area)
    {
        for (int x = 0; x < area.WorldWidth; x++)
            for (int y = 0; y < area.WorldHeight; y++)
                yield return new Coords(x, y);
    }

    // What a load must rebuild: every cell's node, its name and fog, and who stands where.
    static string Describe(WorldBase world)
    {
        var text = new System.Text.StringBuilder();
        foreach (WorldArea area in world.WorldAreas)
        {
            foreach (Coords c in Cells(area))
            {
                Node node = area.GetNodeAt(c);
                // A cell's text is its type, name, a fog mark and its occupants, closed by a
                // space. A change to any one cell therefore changes the whole string.
                text.Append(node.type).Append(node.name).Append(area.Clouds.IsOpen(c) ? "+" : "-");
                foreach (Character character in node.Characters)
                    text.Append(character.name).Append(character.IsBoss ? "!" : "");
                text.Append(' ');
            }
            text.AppendLine();
        }
        return text.ToString();
    }

    [Fact]
    public void NewGameGeneratesEveryAreaAndPutsThePlayerInAStartingTown()
    {
        using (var run = GameRun.StartNewGame(0))
        {
            GameManager game = GameManager.Instance;
            World world = Assert.IsType<World>(game.World);
            Assert.Equal(new[] { "Meadow", "Forest", "Desert", "Swamp", "Island", "Volcano" }, world.WorldAreas.Select(a => a.name));
            foreach (WorldArea area in world.WorldAreas)
            {
                Assert.All(Cells(area), c => Assert.NotNull(area.GetNodeAt(c)));
                Assert.Equal(3, area.Towns.Count);
                Assert.NotEmpty(area.Quests);
                Assert.NotEmpty(area.FindNodes<BorderPath>());
            }
            // Indexes follow the name order asserted above: 5 is Volcano and 2 is Desert.
            Assert.Single(world.WorldAreas[5].FindNodes<DoomTower>());
            Assert.NotNull(world.WorldAreas[2].Boss);

            Player player = game.Player;
            Assert.Contains(player.HostNode as Town, world.WorldAreas[0].Towns);
            Assert.Equal(1000, player.Money);
            WorldArea start = world.WorldAreas[0];
            Assert.True(start.Clouds.IsOpen(player.WorldAreaCoords));
            Assert.All(Coords.SideCoords, side => Assert.True(start.Clouds.IsOpen(player.WorldAreaCoords + side)));
            // A count of exactly 5 means only the player's cell and its side cells are open, and
            // nothing else in the start area.
            Assert.Equal(5, Cells(start).Count(c => start.Clouds.IsOpen(c)));
            Assert.True(world.VisitAllWorldsQuest.Complete == false && world.KillAllBossesQuest != null);

            // The debug keys open the whole map and close it again around the player.
            run.Do("key LeftControl+LeftAlt+C");
            Assert.All(world.WorldAreas, area => Assert.All(Cells(area), c => Assert.True(area.Clouds.IsOpen(c))));
            run.Do("key LeftControl+LeftAlt+LeftShift+C");
            Assert.Equal(5, Cells(start).Count(c => start.Clouds.IsOpen(c)));
            // Forest's (5,5) stays closed, so the re-hide also covers areas other than the start.
            Assert.False(world.WorldAreas[1].Clouds.IsOpen(new Coords(5, 5)));
        }
    }

    [Fact]
    public void ASavedWorldLoadsWithTheSameNodesCharactersCloudsAndQuests()
    {
        using (var run = GameRun.StartNewGame(0))
        {
            GameManager game = GameManager.Instance;
            // A new generation at 0 breaks the Doom Tower: its boss comes and the countdown runs on below 0.
            DoomTower tower = game.World.WorldAreas[5].FindNodes<DoomTower>()[0];
            tower.GenerationsToDoom = 0;
            tower.OnNewGenerationStarted();
            // The save comes before the snapshot, so the string, quest count and position match
            // what slot 0 holds.
            SaveLoadManager.Save(game, 0);
            string saved = Describe(game.World);
            int quests = GameRun.Quests().Count();
            Vector3 player = game.Player.transform.position;

            run.Restart();
            game = run.Continue(0);
            Assert.Contains("Load complete", run.Output);
            World world = Assert.IsType<World>(game.World);
            Assert.Equal(saved, Describe(world));
            Assert.Equal(quests, GameRun.Quests().Count());
            Assert.Equal(player, game.Player.transform.position);
            // The quest at index 0 must equal the world's own VisitAllWorldsQuest after the load.
            Assert.Equal(game.QuestManager.GetQuestAt(0), world.VisitAllWorldsQuest);
            Assert.All(world.WorldAreas.SelectMany(a => a.FindNodes<BorderPath>()), path => Assert.NotNull(path.Destination));
            Assert.NotNull(world.WorldAreas[2].Boss);
            // This boss is the one the tower produced before the save; the -1 on the next line
            // shows the countdown kept its value below 0.
            Assert.NotNull(world.WorldAreas[5].Boss);
            Assert.Equal(-1, world.WorldAreas[5].FindNodes<DoomTower>()[0].GenerationsToDoom);
            // Loading makes no mates beside the saved ones.
            Assert.All(world.WorldAreas.SelectMany(a => a.FindNodes<Town>()), town => Assert.Equal(town.Mates.Count, town.GetComponentsInChildren<Hero>(true).Length));
        }
    }
}
