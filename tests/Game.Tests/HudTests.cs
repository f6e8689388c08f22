/*
 * Plays new games through GameRun and checks the HUD by reading the text that show commands return
 * for named objects. It covers hero stats, sidebar tabs, entering a town, the build bar, the tech
 * tree, pausing, camera keys, saving each turn and game over. Every test starts game 0, so
 * SlotPath names slot 0's file. Commands run in the order given, and the waits let slides and
 * fades finish before the next show or click.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class HudTests
{
    /// <summary>
    /// Gives a screen fade time to finish before the new scene is read.
    /// </summary>
    const string Fade = "wait 1.5";
    const string PlaySlot = "click Canvas/Game Slots/Slot 0/Play Button";
    const string View = "show HUDCanvas/Sidebar/Info Panel/Character View";
    const string ExitToMenu = "click HUDCanvas/PauseMenu/PauseMenuBackground/ExitButton";

    /// <summary>
    /// Slot 0's save file in Unity's persistent data path. The broken-file test cuts this file in
    /// half.
    /// </summary>
    static string SlotPath
    {
        get { return Path.Combine(Application.persistentDataPath, "SavedGame0.hgsave"); }
    }

    [Fact]
    public void TheHudShowsTheHerosStatsAndFollowsTheirChanges()
    {
        using (var run = GameRun.StartNewGame(0))
        {
            Player player = GameManager.Instance.Player;
            string view = run.Do(View, "show HUDCanvas/FamePanel");
            Assert.Contains("Name \"" + player.Name + "\"", view);
            // Show output puts each stat name on one line and its value on the next, indented, so
            // the checks match both lines together.
            Assert.Contains("HeroStat_Money\n    Value \"1000\"", view);
            Assert.Contains("HeroStat_Strength\n    Value \"" + player.Strength + "\"", view);
            Assert.Contains("HeroStat_Damage\n    Value \"" + player.Damage + "\"", view);
            Assert.Contains("Value \"" + player.Life.RemainingLife + "\"", view);
            Assert.Contains("Fame \"" + player.Fame + "\"", view);

            player.Money += 250;
            player.Fame += 7;
            player.Damage += 2;
            // The new values are read after a turn has passed, and 1000 + 250 gives 1250.
            run.PassTurn();
            view = run.Do(View, "show HUDCanvas/FamePanel");
            Assert.Contains("HeroStat_Money\n    Value \"1250\"", view);
            Assert.Contains("HeroStat_Damage\n    Value \"" + player.Damage + "\"", view);
            Assert.Contains("Value \"" + player.Life.RemainingLife + "\"", view);
            Assert.Contains("Fame \"" + player.Fame + "\"", view);
        }
    }

    [Fact]
    public void SidebarTabsInspectTheHeroTheNodeAndEachCharacterOnIt()
    {
        using (var run = GameRun.StartNewGame(0))
        {
            Player player = GameManager.Instance.Player;
            Node node = player.HostNode;
            Assert.Contains("Text \"" + node.GetName() + "\"", run.Do("click HUDCanvas/Sidebar/Tabs Panel/NodeTab", "show HUDCanvas/Sidebar/Info Panel/Node View"));

            // Characters who come to the player's node stand after the player; each gets its own tab.
            Character first = CharacterFactory.CreateFodder(CharacterType.Troll, 5);
            // After TargetNode is set, the tabs must follow the node's order: the player first,
            // then the two trolls in the order they were added.
            Character second = CharacterFactory.CreateFodder(CharacterType.Troll, 7);
            node.AddCharacter(first, true, true);
            node.AddCharacter(second, true, true);
            GameManager.Instance.Sidebar.TargetNode = node;
            CharacterInspectionTab[] tabs = GameManager.Instance.Sidebar.GetComponentsInChildren<CharacterInspectionTab>();
            Assert.Equal(new Character[] { player, first, second }, tabs.Select(t => t.TargetCharacter));
            run.Do("wait 0.2");
            tabs[2].OnTabClicked();
            Assert.Contains("Name \"" + second.Name + "\"", run.Do(View));
            Assert.Contains("Name \"" + player.Name + "\"", run.Do("click HUDCanvas/Sidebar/Tabs Panel/PlayerTab", View));

            // A tap out of reach selects that node and marks it; the hero stays until Ctrl+Alt+T puts him there.
            Node far = player.HostWorldArea.GetNodeAt(node.WorldAreaCoords + new Coords(0, 2));
            // The node two rows away is out of reach, so tapping it selects it instead of moving
            // there.
            string marker = run.Do(GameRun.Tap(far), "wait 0.2", "show InspectionEffect");
            Assert.Same(far, GameManager.Instance.Sidebar.TargetNode);
            Assert.Contains("InspectionEffect sprite:InspectionEffect at " + far.WorldAreaCoords.x + "," + far.WorldAreaCoords.y, marker);
            Assert.Same(node, player.HostNode);
            // Ctrl+Alt+T puts the hero on the selected node at once, with no turn passing.
            run.Do("key LeftControl+LeftAlt+T");
            Assert.Same(far, player.HostNode);
            // A tap on a free neighbour then moves the hero the normal way, and the sidebar's
            // target follows him.
            run.Do(GameRun.Tap(GameRun.FreeNeighbor()));
            run.WaitForPlayer();
            Assert.NotSame(far, player.HostNode);
            Assert.Same(player.HostNode, GameManager.Instance.Sidebar.TargetNode);
        }
    }

    [Fact]
    public void EnterOrTheActionBarButtonEntersTheTown()
    {
        using (var run = GameRun.StartNewGame(0))
        {
            // IsAssignableFrom both checks and casts, since a new game puts the hero on a town.
            Town town = Assert.IsAssignableFrom<Town>(GameManager.Instance.Player.HostNode);
            Assert.Contains("TownTitleText \"" + town.GetName() + "\"", run.Do("key Return", "wait 1", "show HUDCanvas/EventView"));
            run.Do("click HUDCanvas/EventView/Town/Leave");
            run.WaitForPlayer();
            Assert.False(GameManager.Instance.EventView.Active);
            // The action bar's Enter button opens the same view that Return does.
            run.Do("click HUDCanvas/ActionBar/EnterButton", "wait 1");
            Assert.True(GameManager.Instance.EventView.Active);
        }
    }

    [Fact]
    public void TheBuildBarBuildsWhatThePlayerCanPayForAndRefusesTheRest()
    {
        using (var run = GameRun.StartNewGame(0))
        {
            GameManager game = GameManager.Instance;
            Player player = game.Player;
            WorldArea area = game.PlayerHostWorldArea;
            Node location = area.FindNodes<BuildLocation>()[0];
            // The hero is moved by hand onto a build location, and the passed turn brings up the
            // build bar for that spot.
            player.HostNode.RemoveCharacter(player);
            location.AddCharacter(player, true, true);
            run.PassTurn();
            string bar = run.Do("show HUDCanvas/BuildBar");
            Assert.Contains("Title \"Build Options\"", bar);
            // Splitting on the clone name gives one more piece than there are matches, so six
            // buttons give seven pieces.
            Assert.Equal(6, bar.Split("BuildButton(Clone)").Length - 1);

            // Barracks cost 1500: refused with a toast.
            Assert.Contains("Not Enough Money", run.Do("key Alpha5", "wait 0.5", "show HUDCanvas/Toaster"));
            Assert.Equal(1000, player.Money);

            // Key 1 builds a farm: 1000 - 800 leaves 200, so the farm costs 800.
            run.Do("key Alpha1", "wait 0.5");
            Assert.Equal(NodeType.Farm, area.GetNodeAt(player.WorldAreaCoords).type);
            Assert.Equal(200, player.Money);
            Assert.Equal(1, game.TotalBuilt);

            // Below 20 years the farm flashes red; once its life rises again it stays white.
            Node farm = area.GetNodeAt(player.WorldAreaCoords);
            LifespanTracker life = farm.GetComponent<LifespanTracker>();
            // A lifespan 19 years past the farm's age leaves 19 remaining, below 20. Adding 10
            // brings it to 29.
            life.Lifespan = life.Age + 19;
            run.Do("wait 0.5");
            Assert.NotEqual(Color.white, farm.GetComponent<SpriteRenderer>().color);
            life.Lifespan += 10;
            run.Do("wait 0.5");
            Assert.Equal(Color.white, farm.GetComponent<SpriteRenderer>().color);

            // A farm's upgrades wait for the second generation.
            run.PassTurn();
            Assert.Contains("Title \"Upgrade Options\"", run.Do("show HUDCanvas/BuildBar"));
            // Clicks the first upgrade button. In generation 1 a Locked toast appears and the farm
            // stays a farm.
            string toast = run.Do("click HUDCanvas/BuildBar/BuildButtons/BuildButton(Clone)", "wait 3", "show HUDCanvas/Toaster");
            Assert.Contains("Title_Text \"Locked\"", toast);
            Assert.Equal(NodeType.Farm, area.GetNodeAt(player.WorldAreaCoords).type);
        }
    }

    [Fact]
    public void BOpensTheTechTreeWhoseTabsAndButtonsShowEachBlueprint()
    {
        using (var run = GameRun.StartNewGame(0))
        {
            GameManager game = GameManager.Instance;
            // Every town improvement under Resources/Nodes except the plain build location counts
            // as a blueprint. Those whose RequiredGeneration is 1 or lower are open from the
            // start.
            TownImprovement[] improvements = Resources.LoadAll<TownImprovement>("Nodes").Where(i => i.GetComponent<Node>().type != NodeType.BuildLocation).ToArray();
            int open = improvements.Count(i => i.RequiredGeneration <= 1);
            string window = run.Do("key B", "wait 0.5", "show HUDCanvas/BlueprintsWindow");
            Assert.Contains("Town Blueprints " + open + " of " + improvements.Length + " Discovered", window);
            Assert.Contains("BlueprintsNameText \"Barracks | <color=yellow>1500 Gold</color>\"", window);
            Assert.Contains("Text \"Unlocked in generation 4.\"", run.Do("click HUDCanvas/BlueprintsWindow/LeftPage/Buttons/Wonder", "show HUDCanvas/BlueprintsWindow/LeftPage/BlueprintsDescriptionText"));

            // A town type without a crafting set shows no building frames, not those of the type before it.
            Assert.Contains("Frame2\n    Building sprite:observatory", run.Do("click HUDCanvas/BlueprintsWindow/RightTab", "click HUDCanvas/BlueprintsWindow/RightPage/Buttons/BuilderBay", "show HUDCanvas/BlueprintsWindow/RightPage/BuildingSet"));
            // Builder Bay's frames are shown first, so any frame still showing after Kingdom is
            // chosen would be caught.
            string towns = run.Do("click HUDCanvas/BlueprintsWindow/RightPage/Buttons/Kingdom", "show HUDCanvas/BlueprintsWindow/RightPage");
            Assert.Contains("ComboTitleText \"" + Resources.Load<TownType>("Nodes/Town Types/Kingdom").GetName() + "\"", towns);
            Assert.DoesNotContain("Frame", towns);
            // Once the right tab is open, the left page is no longer active.
            Assert.DoesNotContain("LeftPage", run.Do("show HUDCanvas/BlueprintsWindow"));

            // The close button slides the window away, so the player may move and B opens it again.
            run.Do("click HUDCanvas/BlueprintsWindow/CloseButton");
            run.WaitForPlayer();
            Assert.False(game.GetTechTreeWindow().SlidingPanel.Open);
            // With the window closed, the game is waiting for a move again.
            Assert.True(game.WaitingForPlayerMove());
            run.Do("key B", "wait 0.5");
            Assert.True(game.GetTechTreeWindow().SlidingPanel.Open);
        }
    }

    [Fact]
    public void EscapePausesResumeGoesOnAndExitReturnsToTheMenu()
    {
        using (var run = GameRun.StartNewGame(0))
        {
            Assert.Contains("ResumeButton", run.Do("key Escape", "wait 0.5", "show HUDCanvas/PauseMenu"));
            // While paused, the game doesn't wait for a move. Resume brings that back.
            Assert.False(GameManager.Instance.WaitingForPlayerMove());
            run.Do("click HUDCanvas/PauseMenu/PauseMenuBackground/ResumeButton");
            run.WaitForPlayer();
            Assert.True(GameManager.Instance.WaitingForPlayerMove());
            run.Do("key Escape", "wait 0.5", ExitToMenu, Fade);
            // Exiting ends on scene build index 0, the menu.
            Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        }
    }

    [Fact]
    public void XFixesTheCameraTheKeysPanItAndBackquoteHidesTheHud()
    {
        using (var run = GameRun.StartNewGame(0))
        {
            GameManager game = GameManager.Instance;
            CameraController camera = game.CameraController;
            run.Do("key X", "wait 1");
            Assert.True(game.FixedCamera);
            // With X on, the camera targets the area's centre. Pressing X again makes it follow
            // the hero.
            Assert.Equal((Vector2)game.PlayerHostWorldArea.Center, camera.TargetPosition);
            run.Do("key X", "wait 1");
            Assert.Equal((Vector2)game.Player.transform.position, camera.TargetPosition);

            Vector2 before = camera.TargetPosition;
            run.Do("key W", "key D", "wait 1");
            // W pans up and D pans right. After a second, the camera has reached its target.
            Assert.True(camera.TargetPosition.y > before.y && camera.TargetPosition.x > before.x);
            Assert.Equal(camera.TargetPosition, (Vector2)camera.transform.position);

            string hidden = run.Do("key BackQuote", "show HUDCanvas", "show WorldCanvas");
            // BackQuote hides both canvases, so show reports no active object for either. A second
            // BackQuote brings the HUD back.
            Assert.Contains("no active object at HUDCanvas", hidden);
            Assert.Contains("no active object at WorldCanvas", hidden);
            Assert.Contains("Sidebar", run.Do("key BackQuote", "show HUDCanvas"));
        }
    }

    [Fact]
    public void EachTurnSavesTheSlotAndContinueLoadsItOrGoesBackWhenTheFileIsBroken()
    {
        using (var run = GameRun.StartNewGame(0))
        {
            Player player = GameManager.Instance.Player;
            player.Money += 321;
            run.PassTurn();
            // One passed turn is one year, and the slot's save records it.
            Assert.Equal(1, GameManager.Instance.CurrentYear);
            Assert.Equal(1, SaveLoadManager.LoadGameSaveInfo(0).TotalYears);

            run.Restart();
            run.OpenSlots();
            // The slot now offers Load, and playing it restores the year and the money: 1000 + 321
            // = 1321.
            Assert.Contains("Text \"Load\"", run.Do("show Canvas/Game Slots/Slot 0"));
            run.Do(PlaySlot);
            GameManager game = run.WaitForPlayer();
            Assert.Equal(GameManager.GameState.WaitingForPlayer, game.State);
            Assert.Equal(1, game.CurrentYear);
            Assert.Equal(1321, game.Player.Money);
            Assert.Contains("HeroStat_Money\n    Value \"1321\"", run.Do(View));

            // A slot file cut short fails to load: the game goes back to the menu instead of hanging.
            byte[] bytes = File.ReadAllBytes(SlotPath);
            // Halving the file cuts it short. Playing slot 0 again must log Load Game Failed and
            // stay on scene 0.
            File.WriteAllBytes(SlotPath, bytes.Take(bytes.Length / 2).ToArray());
            run.Do("key Escape", "wait 0.5", ExitToMenu);
            run.Play(0);
            run.Do("wait 2");
            Assert.Contains("Load Game Failed", run.Output);
            Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        }
    }

    [Fact]
    public void WhenTheHeroDiesTheGameSavesFadesAndTheMenuOpensOnGameOver()
    {
        using (var run = GameRun.StartNewGame(0))
        {
            GameManager game = GameManager.Instance;
            int fame = game.Player.Fame;
            // Setting lifespan to the current age ends the hero's life. The state is GameOver and
            // the slot is saved with no life left, both without any wait.
            game.Player.Life.Lifespan = game.Player.Life.Age;
            Assert.Equal(GameManager.GameState.GameOver, game.State);
            Assert.Equal(0, SaveLoadManager.LoadGameSaveInfo(0).RemainingLife);
            run.Do("wait 2");
            // Two seconds in, the fader is partway through, with alpha strictly between 0 and 1.
            Assert.True(game.ScreenFader.Color.a > 0f && game.ScreenFader.Color.a < 1f);
            Assert.Contains("Game Over", run.Do("wait 4", Fade, "show Canvas"));
            Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);

            // The finished slot shows Game Over and a Stats button, and playing it shows Game Over
            // again.
            string slot = run.Do("click Canvas/Back Button", Fade, "show Canvas/Game Slots/Slot 0");
            Assert.Contains("Generation \"Game Over\"", slot);
            Assert.Contains("Text \"Stats\"", slot);
            Assert.Contains("Game Over", run.Do(PlaySlot, Fade, "show Canvas"));

            // The best fame is kept for the next game, which shows it.
            Assert.Equal(fame, SaveLoadManager.LoadData());
            // The dead hero's fame is kept as the top score. Slot 1 then starts a new game through
            // the message box's second button, and its fame panel shows that score.
            run.Do("click Canvas/Back Button", Fade, "click Canvas/Game Slots/Slot 1/Play Button", "click MessageBox/MessageBox/Buttons/Button 1");
            run.WaitForPlayer();
            Assert.Contains("TopFamePanel\n    Text \"" + fame + "\"", run.Do("show HUDCanvas/FamePanel"));
        }
    }
}
