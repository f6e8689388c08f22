/*
 * Plays whole games through GameRun to check how the hero and monsters move, how life stages and
 * their milestones arrive, the menu's slot portrait, the debug keys, and saving then continuing.
 * GameRun sends typed commands such as key, tap, wait and show, and returns what they print. Each
 * test opens its own GameRun in a using block and starts a game through NewGame. It then changes
 * game objects directly and sends input, passing turns until the state it checks appears. Possible
 * moves are chosen as a turn starts, so a test that changes the board or a controller's orders
 * calls RefreshPossibleMoves before passing the turn.
 */
using UnityEngine;
using Xunit;

public class CharacterTests
{
    /// <summary>
    /// Prefix for the debug key chords. Ctrl + "L" gives the command "key LeftControl+LeftAlt+L",
    /// which names all three keys in one key command.
    /// </summary>
    const string Ctrl = "key LeftControl+LeftAlt+";

    // A new game in slot 1, run until the player may move.
    static GameManager NewGame(GameRun run)
    {
        run.NewGame();
        Assert.True(GameManager.Instance.WaitingForPlayerMove());
        return GameManager.Instance;
    }

    [Fact]
    public void TappingANeighbourMovesTheHeroAndAdvancesTheYearWhileFarNodesAndWaterAreRefused()
    {
        using (var run = new GameRun())
        {
            GameManager game = NewGame(run);
            Player player = game.Player;
            Node start = player.HostNode;
            int year = game.CurrentYear;

            // Picks the first node two straight steps from the hero, along a side direction, that
            // lies inside the area. It is not a neighbour, so tapping it must leave both the hero
            // and the year unchanged.
            Node far = null;
            foreach (Direction side in DirectionHelper.SideDirections)
            {
                Coords coords = player.WorldAreaCoords + side + side;
                if (far == null && player.HostWorldArea.InRange(coords))
                    far = player.HostWorldArea.GetNodeAt(coords);
            }
            run.Do(GameRun.Tap(far));
            run.WaitForPlayer();
            Assert.Same(start, player.HostNode);
            Assert.Equal(year, game.CurrentYear);

            // A free neighbour becomes water. RefreshPossibleMoves then rebuilds the hero's moves,
            // which were chosen as the turn began, so the tap below meets the water and not the
            // old list of moves.
            Node next = GameRun.FreeNeighbor();
            player.HostWorldArea.PlaceNode(NodeType.Water, next.WorldAreaCoords);
            Node water = player.HostWorldArea.GetNodeAt(next.WorldAreaCoords);
            player.Controller.RefreshPossibleMoves();
            run.Do(GameRun.Tap(water));
            run.WaitForPlayer();
            Assert.Same(start, player.HostNode);

            // A new free neighbour is needed because the last one is now water.
            next = GameRun.FreeNeighbor();
            run.Do(GameRun.Tap(next));
            run.WaitForPlayer();
            Assert.Same(next, player.HostNode);
            Assert.Equal(next.transform.position, player.transform.position);
            // One accepted step costs exactly one year.
            Assert.Equal(year + 1, game.CurrentYear);
            Assert.True(game.WaitingForPlayerMove());

            // The arrow keys step the same way.
            next = GameRun.FreeNeighbor();
            run.Do(GameRun.KeyTowards(next));
            run.WaitForPlayer();
            Assert.Same(next, player.HostNode);
            Assert.Equal(year + 2, game.CurrentYear);
        }
    }

    [Fact]
    public void MonstersMoveEachTurnAsTheirControllersSay()
    {
        using (var run = new GameRun())
        {
            GameManager game = NewGame(run);
            GameRun.Calm();
            Player player = game.Player;
            WorldArea area = player.HostWorldArea;

            // A troll far from the player, with a free node two steps away.
            Character troll = CharacterFactory.CreateFodder(CharacterType.Troll, 20);
            // Home is the first blank node at a squared distance of at least 25 from the hero,
            // that is five straight steps. It also needs blank nodes one and two steps along the
            // same side. Target is that second node, so the troll's route is exactly two steps
            // long.
            Node home = null, target = null;
            foreach (Node node in area.FindNodes<Node>())
            {
                if (home == null && node.type == NodeType.Blank && node.WorldAreaCoords.SqrDistance(player.WorldAreaCoords) >= 25)
                {
                    foreach (Direction side in DirectionHelper.SideDirections)
                    {
                        Coords coords = node.WorldAreaCoords + side + side;
                        if (target == null && area.InRange(coords) && area.GetNodeAt(node.WorldAreaCoords + side).type == NodeType.Blank && area.GetNodeAt(coords).type == NodeType.Blank)
                        {
                            home = node;
                            target = area.GetNodeAt(coords);
                        }
                    }
                }
            }
            home.AddCharacter(troll, true, true);
            // A lifespan of 50 keeps the troll alive through the seven turns below.
            troll.Life.Lifespan = 50;
            // A storm kept on the player's node, which strikes him each turn.
            Thunderstorm storm = CharacterFactory.CreateThunderstorm();
            player.HostNode.AddCharacter(storm, true, true);
            ((CharacterControllerAI)storm.Controller).UseDestination = true;
            ((CharacterControllerAI)storm.Controller).Destination = player.WorldAreaCoords;
            CharacterControllerAI controller = (CharacterControllerAI)troll.Controller;
            controller.UseDestination = true;
            controller.Destination = home.WorldAreaCoords;
            // Moves are chosen as each turn starts; this one was chosen before the orders.
            controller.RefreshPossibleMoves();
            // The destination is the node the troll already holds, so it stays there for this
            // turn.
            run.PassTurn();
            Assert.Same(home, troll.HostNode);

            // The target is two steps away. After one turn the troll is one step from it (squared
            // distance 1), after the second it stands on it, and a third turn leaves it there.
            controller.Destination = target.WorldAreaCoords;
            controller.RefreshPossibleMoves();
            run.PassTurn();
            Assert.Equal(1f, troll.WorldAreaCoords.SqrDistance(target.WorldAreaCoords));
            run.PassTurn();
            Assert.Same(target, troll.HostNode);
            run.PassTurn();
            Assert.Same(target, troll.HostNode);

            // Without a destination the troll wanders. Each chosen target is a direct neighbour,
            // and after the turn the troll has moved at most one step; the check also allows it to
            // stay put.
            controller.UseDestination = false;
            for (int i = 0; i < 3; i++)
            {
                Coords before = troll.WorldAreaCoords;
                controller.RefreshPossibleMoves(true);
                Assert.NotSame(troll.HostNode, controller.TargetNode);
                Assert.Equal(1f, before.SqrDistance(controller.TargetNode.WorldAreaCoords));
                run.PassTurn();
                Assert.True(before.SqrDistance(troll.WorldAreaCoords) <= 1f);
            }

            // Seven years on, the storm has not aged; its lightning takes its damage in years, unless a gas mask blocks it.
            Assert.Equal(4, storm.Life.RemainingLife);
            int life = player.Life.RemainingLife;
            run.PassTurn();
            // One turn costs the hero one year of ageing plus the storm's Damage in years. For
            // example, with 60 years left and Damage 3, he drops to 56.
            Assert.Equal(life - 1 - storm.Damage, player.Life.RemainingLife);
            player.ReceiveLoot(LootFactory.Create(EquipmentType.Gasmask));
            // With the gas mask the next turn takes only the year of ageing, so the total loss is
            // two years plus a single strike. The storm is still on the hero's node.
            run.PassTurn();
            Assert.Same(player.HostNode, storm.HostNode);
            Assert.Equal(life - 2 - storm.Damage, player.Life.RemainingLife);
        }
    }

    [Fact]
    public void TheHeroAgesEachYearAndGrowsThroughEachLifeStageWithItsMilestone()
    {
        using (var run = new GameRun())
        {
            GameManager game = NewGame(run);
            GameRun.Calm();
            Player player = game.Player;
            // A lifespan of 120 keeps the hero alive while his age is pushed up to 90 below.
            player.Life.Lifespan = 120;
            int age = player.Life.Age;
            run.PassTurn();
            Assert.Equal(age + 1, player.Life.Age);
            Assert.Equal(LifeStage.Child, player.CurrentLifeStage);

            // bonus holds the strength each stage adds over Child, indexed by LifeStage. The
            // change at stage s is bonus[s] - bonus[s - 1], for example +10 at stage 1 and -10 at
            // stage 3. ages holds the age given to the hero just before each stage's turn.
            int[] bonus = { 0, 10, 20, 10, 0 };
            int[] ages = { 34, 51, 76, 90 };
            for (int stage = 1; stage <= 4; stage++)
            {
                int strength = player.Strength;
                // Moves the birth year back by the gap between ages[stage - 1] and the current
                // age. The assert right after checks that the stage is still the old one before
                // the turn is taken.
                player.Life.BirthYear -= ages[stage - 1] - player.Life.Age;
                Assert.Equal((LifeStage)(stage - 1), player.CurrentLifeStage);
                // Tapping the hero's own node takes the turn after which the new stage and its
                // milestone toast are checked.
                run.Do(GameRun.Tap(player.HostNode));
                string shown = "";
                // Polls the toaster every quarter second, at most 40 times (10 seconds), until a
                // milestone toast is printed.
                for (int i = 0; i < 40 && !shown.Contains(" Milestone"); i++)
                    shown = run.Do("wait 0.25", "show HUDCanvas/Toaster");
                Assert.Contains("\"" + (LifeStage)stage + " Milestone\"", shown);
                // The toast's icon shows the strength change as a number, for example "-10" when
                // stage 3 arrives (10 - 20).
                Assert.Contains("Icon_Text \"" + (bonus[stage] - bonus[stage - 1]) + "\"", shown);
                run.Do("wait 8");
                Assert.Equal((LifeStage)stage, player.CurrentLifeStage);
                // Stage 3 turns the hair grey, 177 of 255 per channel. After the last stage it is
                // lighter, 238, with a sprite whose name holds Sage Hair.
                if (stage == 3)
                    Assert.Equal(new Color(177f / 255f, 177f / 255f, 177f / 255f), player.Rig.GetPart(CharacterRigPart.Hair).color);
                Assert.Equal(strength + bonus[stage] - bonus[stage - 1], player.Strength);
            }
            Assert.Equal(new Color(238f / 255f, 238f / 255f, 238f / 255f), player.Rig.GetPart(CharacterRigPart.Hair).color);
            Assert.Contains(" Sage Hair ", player.Rig.GetPart(CharacterRigPart.Hair).sprite.name);
        }
    }

    [Fact]
    public void TheSlotPortraitInTheMenuShowsTheSavedLook()
    {
        using (var run = new GameRun())
        {
            Player player = NewGame(run).Player;
            string head = player.Rig.GetPart(CharacterRigPart.Head).sprite.name;
            string torso = player.Rig.GetPart(CharacterRigPart.Torso).sprite.name;

            run.Restart();
            run.OpenSlots();
            // The path follows the menu's layout: Canvas, Game Slots, Slot 1 and its Character
            // rig. Slot 1 is the second slot built, since BuildSaveSlot numbers slots from 0. show
            // prints each part as "Name sprite:...".
            string slot = run.Do("show Canvas/Game Slots/Slot 1/Character");
            Assert.Contains("Head sprite:" + head, slot);
            Assert.Contains("Torso sprite:" + torso, slot);
            // The show output leaves out sprite renderers that have no sprite, or are disabled,
            // and have no children. So Item_Front appears only when an item sprite is drawn in the
            // preview.
            Assert.DoesNotContain("Item_Front", slot);
        }
    }

    [Fact]
    public void TheDebugKeysChangeTheHero()
    {
        using (var run = new GameRun())
        {
            GameManager game = NewGame(run);
            Player player = game.Player;
            int lifespan = player.Life.Lifespan, fame = player.Fame, strength = player.Strength, damage = player.Damage, money = player.Money;

            // L adds 10 to lifespan, V adds 100 fame, S adds 10 strength and D adds 1 damage. M
            // followed by LeftShift+M leaves money where it started.
            run.Do(Ctrl + "L", Ctrl + "V", Ctrl + "S", Ctrl + "D", Ctrl + "M", Ctrl + "LeftShift+M");
            Assert.Equal(lifespan + 10, player.Life.Lifespan);
            Assert.Equal(fame + 100, player.Fame);
            Assert.Equal(strength + 10, player.Strength);
            Assert.Equal(damage + 1, player.Damage);
            Assert.Equal(money, player.Money);

            Node next = GameRun.FreeNeighbor();
            // T moves the hero to the sidebar's target node, here a free neighbour.
            game.Sidebar.TargetNode = next;
            run.Do(Ctrl + "T");
            run.WaitForPlayer();
            Assert.Same(next, player.HostNode);
            Assert.Equal(next.transform.position, player.transform.position);
        }
    }

    [Fact]
    public void AContinuedGameKeepsTheHerosLookStageAndHomeAndGoesOnSaving()
    {
        using (var run = new GameRun())
        {
            GameManager game = NewGame(run);
            GameRun.Calm();
            // A monster that dies in the fog is gone from its node by the save.
            Character troll = CharacterFactory.CreateFodder(CharacterType.Troll, 20);
            game.World.WorldAreas[1].FindNodes(NodeType.Blank)[0].AddCharacter(troll, true, true);
            troll.Life.Lifespan = 0;
            Player player = game.Player;
            // Twenty years older, the hero is in the Youth stage after the next turn, as the
            // assert below checks.
            player.Life.BirthYear -= 20;
            player.ReceiveLoot(LootFactory.Create(EquipmentType.Ticket));
            player.ReceiveLoot(LootFactory.Create(EquipmentType.TreasureMaker));
            run.PassTurn();
            Assert.Equal(LifeStage.Youth, player.CurrentLifeStage);
            // The rig indices, home town position and strength taken here are compared after the
            // restart.
            sbyte[] look = player.Rig.GetIndices();
            Vector3 home = player.HomeTown.transform.position;
            int strength = player.Strength;

            run.Restart();
            // Continue gives a new GameManager, so the game and the player are fetched again.
            game = run.Continue();
            player = game.Player;
            Assert.True(player.gameObject.activeSelf);
            Assert.Equal(look, player.Rig.GetIndices());
            Assert.Equal(LifeStage.Youth, player.CurrentLifeStage);
            Assert.Equal(strength, player.Strength);
            Assert.Equal(home, player.HomeTown.transform.position);
            // Saved traits are made again from their type values, which no two items share.
            Assert.Contains(player.Equipment, e => e != null && e.Type == EquipmentType.Ticket && e.DisplayName == "Ticket");
            Assert.Contains(player.Equipment, e => e != null && e.Type == EquipmentType.TreasureMaker && e.DisplayName == "Treasure Maker");

            // One turn after loading checks that the year still advances, the stage holds, and
            // slot 1's save file exists.
            int year = game.CurrentYear;
            run.PassTurn();
            Assert.Equal(year + 1, game.CurrentYear);
            Assert.Equal(LifeStage.Youth, player.CurrentLifeStage);
            Assert.True(SaveLoadManager.SaveFileExists(1));
        }
    }
}
