using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityPlayer;

// A run of the game from the start, in a fresh data folder; Output holds all it printed (Debug output included).
public sealed class GameRun : IDisposable
{
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    private readonly string _oldPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
    private readonly TextWriter _oldOut = Console.Out;
    private readonly StringWriter _output = new StringWriter();
    private Session _session;

    public GameRun()
    {
        Directory.CreateDirectory(_folder);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", _folder);
        Console.SetOut(_output);
        Restart();
    }

    public string Output
    {
        get { return _output.ToString(); }
    }

    // What these commands printed.
    public string Do(params string[] lines)
    {
        int start = _output.GetStringBuilder().Length;
        foreach (string line in lines)
            _session.Execute(line);
        return _output.ToString().Substring(start);
    }

    // From the title, as it fades in, to the slots.
    public void OpenSlots()
    {
        Do("wait 1.5", "click Canvas/Start Button Group/Start Button", "wait 1.5");
    }

    // Play on that slot from the menu: a saved game continues; on an empty slot the box's answer 1 is New Game,
    // 2 the tutorial.
    public void Play(int slot, int answer = 0)
    {
        OpenSlots();
        Do("click Canvas/Game Slots/Slot " + slot + "/Play Button");
        if (answer > 0)
            Do("click MessageBox/MessageBox/Buttons/Button " + answer);
    }

    // New Game (or the tutorial) in that empty slot, then frames until the player may move.
    public GameManager NewGame(int slot = 1, bool tutorial = false)
    {
        Play(slot, tutorial ? 2 : 1);
        return WaitForPlayer();
    }

    // Continue the game saved in that slot, then frames until the player may move.
    public GameManager Continue(int slot = 1)
    {
        Play(slot);
        return WaitForPlayer();
    }

    // A click on the player's own node passes a turn there.
    public GameManager PassTurn()
    {
        Do(Tap(GameManager.Instance.Player.HostNode));
        return WaitForPlayer();
    }

    // Frames until the player may move (at most a minute of game time).
    public GameManager WaitForPlayer()
    {
        for (int i = 0; i < 600 && (GameManager.Instance == null || !GameManager.Instance.WaitingForPlayerMove()); i++)
            EngineHost.RunFor(0.1f);
        return GameManager.Instance;
    }

    // A run that has started a new game (or the tutorial) in that slot and waits for the player.
    public static GameRun StartNewGame(int slot = 1, bool tutorial = false)
    {
        var run = new GameRun();
        run.NewGame(slot, tutorial);
        return run;
    }

    // The first side node the player may step onto.
    public static Node FreeNeighbor()
    {
        Player player = GameManager.Instance.Player;
        var controller = (CharacterControllerHuman)player.Controller;
        Direction side = DirectionHelper.SideDirections.First(d => controller.CanMoveInDirection(d));
        return player.HostWorldArea.GetNodeAt(player.WorldAreaCoords + side);
    }

    // The quests the quest manager holds, in the order of their numbers.
    public static IEnumerable<Quest> Quests()
    {
        QuestManager quests = GameManager.Instance.QuestManager;
        return Enumerable.Range(0, 255).Select(quests.GetQuestAt).Where(q => q != null);
    }

    // Takes the wandering monsters off the map, so that no fight breaks into a test's turns.
    public static void Calm()
    {
        foreach (WorldArea area in GameManager.Instance.World.WorldAreas)
        {
            foreach (Character monster in area.Characters.FindAll(c => c.Controller is CharacterControllerAI))
            {
                monster.HostNode.RemoveCharacter(monster);
                area.RemoveCharacter(monster);
                UnityEngine.Object.Destroy(monster.gameObject);
            }
        }
    }

    // The typed command that taps the node, and the arrow key that steps the player onto a side node.
    public static string Tap(Node node)
    {
        Vector3 p = node.transform.position;
        return string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", p.x, p.y);
    }

    public static string KeyTowards(Node node)
    {
        Direction direction;
        Coords.CoordsToDirection(node.WorldAreaCoords - GameManager.Instance.Player.WorldAreaCoords, out direction);
        return "key " + new[] { "", "LeftArrow", "UpArrow", "RightArrow", "DownArrow" }[(int)direction];
    }

    // A new start of the program on the same data folder.
    public void Restart()
    {
        EngineHost.Reset();
        EngineHost.SetSeed(1);
        _session = new Session(_output);
    }

    public void Dispose()
    {
        EngineHost.Reset();
        Console.SetOut(_oldOut);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", _oldPath);
        Directory.Delete(_folder, true);
    }
}
