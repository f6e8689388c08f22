/*
 * Drives whole games through GameRun to check the event screens that open when the player steps
 * onto or enters a node: fights, shops, traders, town mates and the special events of a year's
 * turn. Each test starts a new game and uses the helpers at the top to put a node or character
 * beside the player. It then sends keys, waits and clicks through run.Do, waits for the player's
 * turn, and checks GameManager's state. The helpers read GameManager.Instance, so they only work
 * inside the using block, after StartNewGame has run.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EventTests
{
    // The first node the player may step onto, and the key that steps there.
    static Node Beside(out string key)
    {
        // FreeNeighbor and KeyTowards come from GameRun. The key goes back through out so the
        // caller can send it later and step onto this node.
        Node node = GameRun.FreeNeighbor();
        key = GameRun.KeyTowards(node);
        return node;
    }

    /// <summary>
    /// Builds a node of the given type at coords in the player's current area, then casts whatever
    /// is found there to T. If the type and T don't match, the cast throws InvalidCastException.
    /// Placing again at the same coords builds over the earlier node, and the special-events test
    /// relies on that.
    /// </summary>
    static T Place<T>(NodeType type, Coords coords) where T : Node
    {
        WorldArea area = GameManager.Instance.Player.HostWorldArea;
        area.PlaceNode(type, coords);
        return (T)area.GetNodeAt(coords);
    }

    /// <summary>
    /// Creates a troll of the given strength on the free node beside the player. The key returned
    /// is the move into that node, and sending it starts the fight.
    /// </summary>
    static Character MonsterBeside(int strength, out string key)
    {
        Character monster = CharacterFactory.CreateFodder(CharacterType.Troll, strength);
        Beside(out key).AddCharacter(monster, true, true);
        return monster;
    }

    [Fact]
    public void WinningAFightKillsTheMonsterForFame()
    {
        using (var run = GameRun.StartNewGame())
        {
            GameManager game = GameManager.Instance;
            Player player = game.Player;
            string key;
            Character monster = MonsterBeside(1, out key);
            int fame = player.Fame;

            // Stepping in opens the combat view within a second. The text shown for its Enemy
            // panel must name this monster, and Return then fights.
            string shown = run.Do(key, "wait 1", "show HUDCanvas/EventView/Combat/Enemy");
            Assert.True(game.EventView.Active);
            Assert.Contains("Name \"" + monster.Name + "\"", shown);
            run.Do("key Return");
            run.WaitForPlayer();

            Assert.True(monster.Dead);
            Assert.Equal(1, game.TotalKills);
            // A strength-1 kill must give at least 5 fame. The check uses >=, so any extra award
            // still passes.
            Assert.True(player.Fame >= fame + 5);
            Assert.False(game.EventView.Active);
            Assert.Equal(GameManager.GameState.WaitingForPlayer, game.State);
            // After the fight, the player's sprite must be back on its node at normal scale, so
            // nothing left from the fight moves or shrinks it.
            Assert.Equal(player.HostNode.transform.position, player.transform.position);
            Assert.Equal(Vector3.one, player.transform.localScale);
        }
    }

    [Fact]
    public void RunningCostsHalfTheFameAndTheLoserOfAFightLosesLifeAndFlees()
    {
        using (var run = GameRun.StartNewGame())
        {
            GameManager game = GameManager.Instance;
            Player player = game.Player;
            // Fame is set high enough that the fee for running can be checked exactly.
            player.Fame = 1000;
            string key;
            Character monster = MonsterBeside(50, out key);
            Node monsterNode = monster.HostNode;

            run.Do(key, "wait 1", "click HUDCanvas/EventView/Combat/Run");
            run.WaitForPlayer();
            // Worked example: 5 * 50 / 2 runs left to right as 250 / 2 = 125, so fame drops from
            // 1000 to 875. Running also moves the player off the monster's node.
            Assert.Equal(1000 - 5 * 50 / 2, player.Fame);
            Assert.NotEqual(monsterNode, player.HostNode);
            Assert.Equal(86, player.Life.Lifespan);

            // Strength 1 against 50 loses: the monster's blow of 5 years, and the player is knocked off its node.
            // The fight's music plays in full, though the turn had begun to fade back to the area's.
            run.Do(GameRun.KeyTowards(monsterNode), "wait 1");
            // The music source sits on the GameManager object. Its clip and volume are read while
            // the fight is still open.
            AudioSource music = game.GetComponent<AudioSource>();
            Assert.NotEqual(player.HostWorldArea.ThemeMusic, music.clip);
            Assert.Equal(1f, music.volume);
            run.Do("key Return");
            run.WaitForPlayer();
            Assert.Equal(81, player.Life.Lifespan);
            // The player, the loser here, ends off the monster's node, the monster lives and no
            // kill is counted.
            Assert.NotEqual(monsterNode, player.HostNode);
            Assert.False(monster.Dead);
            Assert.Equal(0, game.TotalKills);
            Assert.Equal(GameManager.GameState.WaitingForPlayer, game.State);
        }
    }

    [Fact]
    public void ClosingAFightFromOutsideStillEndsTheTurn()
    {
        using (var run = GameRun.StartNewGame())
        {
            GameManager game = GameManager.Instance;
            string key;
            MonsterBeside(1, out key);
            run.Do(key, "wait 1");
            Assert.True(game.EventView.Active);

            // ForceClose ends the fight without using the view's own buttons. The turn must still
            // reach WaitingForPlayer, with no sequence left and the player's scale restored.
            game.EventView.ForceClose();
            run.WaitForPlayer();
            Assert.Null(game.EventView.GetCurrentSequence());
            Assert.Equal(GameManager.GameState.WaitingForPlayer, game.State);
            Assert.Equal(Vector3.one, game.Player.transform.localScale);
        }
    }

    [Fact]
    public void ActionsWithNothingToPlayStillComplete()
    {
        using (var run = GameRun.StartNewGame())
        {
            GameManager game = GameManager.Instance;
            // A monster with zero lifespan is queued as an action. Even with nothing to play, the
            // queue must empty and no event view opens.
            Character monster = CharacterFactory.CreateFodder(CharacterType.Troll, 1);
            game.Player.HostNode.AddCharacter(monster, true, true);
            monster.Life.Lifespan = 0;
            game.AddAction(monster);
            run.WaitForPlayer();
            Assert.False(game.ExecutingActions);
            Assert.False(game.EventView.Active);

            // An item that summons an airship but is not a conch calls none.
            Equipment item = LootFactory.Create(EquipmentType.Golden);
            // SummonAirship is set by hand on a Golden item. Queuing the player's action must
            // still finish.
            item.SummonAirship = true;
            game.Player.ReceiveLoot(item);
            game.AddAction(game.Player);
            run.WaitForPlayer();
            Assert.False(game.ExecutingActions);
        }
    }

    [Fact]
    public void AShopSellsItsStockForMoney()
    {
        using (var run = GameRun.StartNewGame())
        {
            Player player = GameManager.Instance.Player;
            string key;
            // The shop is placed on the free neighbour, so the same key enters it.
            Shop shop = Place<Shop>(NodeType.Shop, Beside(out key).WorldAreaCoords);
            Equipment first = (Equipment)shop.Items[0];
            // The item and its price are read first, because buying empties Items[0].
            int price = ((StatBonus)shop.Prices[0]).Value;

            // Step in, press Return to open the shop, and the first item's panel must offer Buy.
            Assert.Contains("Action \"Buy\"", run.Do(key, "wait 1", "key Return", "wait 1", "show HUDCanvas/EventView/Shop/Item1"));
            // Return buys the shown item, and the 3-second wait lets the purchase finish before
            // Exit is clicked.
            run.Do("key Return", "wait 3", "click HUDCanvas/EventView/Shop/Exit");
            run.WaitForPlayer();
            // A new game starts with 1000 money, so the balance after the purchase is 1000 less
            // the price.
            Assert.Equal(1000 - price, player.Money);
            Assert.True(player.HasEquipment(first.Type));
            Assert.Null(shop.Items[0]);
            Assert.False(GameManager.Instance.EventView.Active);
        }
    }

    [Fact]
    public void ATraderBuysTheHeldItemForHalfItsPrice()
    {
        using (var run = GameRun.StartNewGame())
        {
            Player player = GameManager.Instance.Player;
            string key;
            Place<TraderShop>(NodeType.TraderShop, Beside(out key).WorldAreaCoords);
            Equipment item = LootFactory.Create(EquipmentType.Golden);
            player.ReceiveLoot(item);

            Assert.Contains("Action \"Sell\"", run.Do(key, "wait 1", "key Return", "wait 1", "show HUDCanvas/EventView/Shop/Item1"));
            run.Do("key Return", "wait 3", "click HUDCanvas/EventView/Shop/Exit");
            run.WaitForPlayer();
            // For example, a held item priced 300 raises money from 1000 to 1150.
            Assert.Equal(1000 + item.Price / 2, player.Money);
            // The sold item leaves the player's first item slot.
            Assert.Null(player.Item1);
        }
    }

    // The town the player starts in gets a district beside it, which brings mates.
    static Town HomeTownWithMates()
    {
        // The cast assumes a new game puts the player in a town, and it throws otherwise.
        Town town = (Town)GameManager.Instance.Player.HostNode;
        // RefreshTownType runs after the district is placed, so the town's type, and with it its
        // mates, takes the new district into account.
        Place<Node>(NodeType.District, GameRun.FreeNeighbor().WorldAreaCoords);
        town.RefreshTownType();
        return town;
    }

    [Fact]
    public void ChoosingAMateMakesTheirChildTheHeroSixteenYearsOn()
    {
        using (var run = GameRun.StartNewGame())
        {
            GameManager game = GameManager.Instance;
            Player player = game.Player;
            Town town = HomeTownWithMates();
            // The last check allows a loss of up to 300 fame for each of six cards: 5000 - 1800
            // leaves at least 3200.
            player.Fame = 5000;
            Hero mate = town.Mates[0];
            int year = game.CurrentYear;
            string parent = player.Name;

            // Return enters the home town, where the first mate's panel must show that mate's
            // name.
            Assert.Contains(mate.name, run.Do("key Return", "wait 1", "show HUDCanvas/EventView/Town/Mate1"));
            // Return chooses the mate. After the wait the cards panel must reach Card6, and the
            // game is in generation 2 sixteen years on, with a hero aged 16 under a new name.
            Assert.Contains("Card6", run.Do("key Return", "wait 3", "show HUDCanvas/EventView/Town/Cards"));
            Assert.Equal(2, game.CurrentGeneration);
            Assert.Equal(year + 16, game.CurrentYear);
            Assert.Equal(16, player.Life.Age);
            Assert.NotEqual(parent, player.Name);
            Assert.True(player.Fame >= 5000 - 300 * 6);

            run.Do("key Return");
            run.WaitForPlayer();
            Assert.False(game.EventView.Active);
            Assert.Equal(GameManager.GameState.WaitingForPlayer, game.State);

            // Then a toast for each building this generation unlocks, though the tech tree was never opened.
            string toasts = "";
            // Polls for up to 60 one-second waits and stops as soon as the Station toast appears.
            // The toasts are gathered across all polls.
            for (int i = 0; i < 60 && !toasts.Contains("Station"); i++)
                toasts += run.Do("wait 1", "show HUDCanvas/Toaster");
            Assert.Contains("Description_Text \"You can now build the Station.\"", toasts);
            // The Bank must not be announced in this generation.
            Assert.DoesNotContain("the Bank", toasts);
        }
    }

    [Fact]
    public void AMateAskingForMoreThanThePlayerHasIsRefusedUnlessTheTownHasAMonument()
    {
        using (var run = GameRun.StartNewGame())
        {
            GameManager game = GameManager.Instance;
            Player player = game.Player;
            Town town = HomeTownWithMates();
            // With no fame the player can't meet the first mate's requirement, and the next assert
            // confirms this before the attempt.
            player.Fame = 0;
            Assert.False(player.HasLoot(town.Mates[0].GetMateRequirement(player)));

            // Enter the town and choose the mate. The generation stays at 1 and the view stays
            // open, so the choice was refused.
            run.Do("key Return", "wait 1", "key Return", "wait 3");
            Assert.Equal(1, game.CurrentGeneration);
            Assert.True(game.EventView.Active);
            run.Do("click HUDCanvas/EventView/Town/Leave");
            run.WaitForPlayer();
            Assert.False(game.EventView.Active);

            // Picks the first side neighbour of the town that is still a BuildLocation. First
            // throws if none is free.
            Coords free = Coords.SideCoords.Select(c => town.WorldAreaCoords + c).First(c => town.HostWorldArea.GetNodeAt(c).type == NodeType.BuildLocation);
            Place<Node>(NodeType.Monument, free);
            town.RefreshTownType();
            Assert.True(town.HasMonument);
            // The same steps now move the game to generation 2, since the town has a monument.
            run.Do("key Return", "wait 1", "key Return", "wait 3");
            Assert.Equal(2, game.CurrentGeneration);
        }
    }

    [Fact]
    public void SpecialEventsPlayInTurnAndASaveTakenAfterThemLoads()
    {
        using (var run = GameRun.StartNewGame())
        {
            GameManager game = GameManager.Instance;
            Player player = game.Player;
            Coords at = player.WorldAreaCoords;
            // The statue, cave and volcano sit at three different diagonal offsets of two from the
            // player.
            SpiritStatue statue = Place<SpiritStatue>(NodeType.SpiritStatue, at + new Coords(2, 2));
            HiddenCave cave = Place<HiddenCave>(NodeType.HiddenCave, at + new Coords(-2, 2));
            Volcano volcano = Place<Volcano>(NodeType.Volcano, at + new Coords(2, -2));
            // The volcano's private _eruptionYear is set by reflection to next year, so it falls
            // in the coming turn.
            var eruptionYear = typeof(Volcano).GetField("_eruptionYear", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            eruptionYear.SetValue(volcano, game.CurrentYear + 1);
            // Each built over by the next: a node that is gone takes no part in the year's turn.
            Coords over = at + new Coords(-2, -2);
            Town goneTown = Place<Town>(NodeType.Town, over);
            SpiritStatue goneStatue = Place<SpiritStatue>(NodeType.SpiritStatue, over);
            HiddenCave goneCave = Place<HiddenCave>(NodeType.HiddenCave, over);
            Volcano goneVolcano = Place<Volcano>(NodeType.Volcano, over);
            eruptionYear.SetValue(goneVolcano, game.CurrentYear + 1);
            // A blank node placed last leaves the town, statue, cave and volcano built here
            // earlier all replaced.
            Place<Node>(NodeType.Blank, over);
            // Strength, fame and a conch set up the events checked below: the home town becoming
            // Kingdom, and the conch being used up for an airship.
            player.Strength = 200;
            player.Fame = 13000;
            player.ReceiveLoot(LootFactory.Create(EquipmentType.Conch));
            string key;
            // Only the key matters here. The free neighbour is just somewhere to step so that a
            // turn passes.
            Beside(out key);

            // Each node reports once, for its own event, and not again for the events after it.
            int statueReports = 0, caveReports = 0;
            // Counting ActionComplete per node checks that each reports exactly once.
            statue.ActionComplete += a => statueReports++;
            cave.ActionComplete += a => caveReports++;

            // One step runs all of the year's special events before the player may move again.
            run.Do(key);
            run.WaitForPlayer();
            Assert.Equal(1, statueReports);
            Assert.Equal(1, caveReports);
            Assert.True(statue.Cleared);
            Assert.False(cave.Hidden);
            Assert.True(volcano.Cleared);
            // None of the built-over nodes changed: the statue and volcano are not cleared, the
            // cave is still hidden and the town has no owner.
            Assert.False(goneStatue.Cleared || goneVolcano.Cleared || !goneCave.Hidden || goneTown.Owner != null);
            Assert.Equal("Kingdom", player.HomeTown.TownType.name);
            Assert.False(player.HasEquipment(EquipmentType.Conch));
            // Single throws unless the player's area holds exactly one airship. Its partner must
            // be in a different area.
            Airship airship = player.HostWorldArea.FindNodes<Airship>().Single();
            Assert.NotNull(airship.ConnectedAirship);
            Assert.NotEqual(airship.HostWorldArea, airship.ConnectedAirship.HostWorldArea);
            Assert.Equal(GameManager.GameState.WaitingForPlayer, game.State);
            byte[] shown = SavedEvents(game);
            // The saved bytes are compared with six values in any order. The raw order is kept in
            // shown for the reload check.
            Assert.Equal(new byte[] { 5, 1, 0, 2, 3, 4 }.OrderBy(b => b), shown.OrderBy(b => b));

            // Restart and Continue reload the game. The reloaded manager must write the same bytes
            // in the same order and keep the airship link.
            run.Restart();
            game = run.Continue();
            Assert.Equal(shown, SavedEvents(game));
            Assert.NotNull(game.Player.HostWorldArea.FindNodes<Airship>().Single().ConnectedAirship);
        }
    }

    /// <summary>
    /// Saves the special event manager into memory and returns the bytes, so two managers can be
    /// compared by what they write.
    /// </summary>
    static byte[] SavedEvents(GameManager game)
    {
        var stream = new System.IO.MemoryStream();
        game.SpecialEventManager.Save(new System.IO.BinaryWriter(stream));
        return stream.ToArray();
    }
}
