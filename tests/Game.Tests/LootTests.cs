/*
 * Drives a started game through GameRun to check how loot reaches the hero. Tapping a quiet
 * neighbouring node moves the hero there and hands over everything lying on it. A third trait asks
 * which trait to replace, a chest opens into its contents, a dropped item can be picked up again,
 * and a town lays down tribute. Each test snapshots the stats it expects to change, acts through
 * tap, key and click commands, and lets the turn finish with WaitForPlayer before it asserts.
 * Every run is disposed by its using block.
 */
using System;
using System.Linq;
using Xunit;

public class LootTests
{
    /// <summary>
    /// Path of the sidebar's items-on-ground view; it is used both to show the view and as the
    /// prefix for clicking an entry such as Item0.
    /// </summary>
    const string ItemsOnGround = "HUDCanvas/Sidebar/Info Panel/Character View/ItemsOnGround";

    /// <summary>
    /// Wraps GameRun.StartNewGame(0) together with the calm step that every loot test needs; the
    /// caller owns the returned run and must dispose it.
    /// </summary>
    static GameRun StartNewGame()
    {
        var run = GameRun.StartNewGame(0);
        // No one else walks in to start a fight.
        GameRun.Calm();
        return run;
    }

    // A neighbour of the player's node that the player may walk to and where nothing happens.
    static Node QuietNeighbour(Player player)
    {
        // The cast assumes the human controller steers the player; its CanMoveToCoords rules out
        // side nodes the player cannot walk to.
        var controller = (CharacterControllerHuman)player.Controller;
        // Tries the side offsets in SideCoords order and takes the first node that exists, has no
        // action and holds no loot; First throws if no side qualifies, so the test fails before it
        // acts.
        return Coords.SideCoords.Select(side => player.HostWorldArea.GetNodeAt(player.WorldAreaCoords + side))
            .First(n => n != null && !n.HasAction() && n.LootHosts.Count == 0 && controller.CanMoveToCoords(n.WorldAreaCoords));
    }

    [Fact]
    public void LootOnTheNodeAtTheTurnStartFliesToTheHeroAndIsReceived()
    {
        using (var run = StartNewGame())
        {
            Player player = GameManager.Instance.Player;
            Node target = QuietNeighbour(player);
            // Stats are read before any loot is added so the asserts compare gains: for example,
            // money of 250 must end at 350 after the 100 bonus.
            int money = player.Money, fame = player.Fame, lifespan = player.Life.Lifespan, strength = player.Strength, damage = player.Damage, armor = player.Armor;
            target.AddLoot(LootFactory.Create(StatBonusType.Money, 100));
            target.AddLoot(LootFactory.Create(StatBonusType.Fame, 50));
            target.AddLoot(LootFactory.Create(StatBonusType.Lifespan, 3));
            target.AddLoot(LootFactory.Create(StatBonusType.Strength, 2));
            target.AddLoot(LootFactory.Create(StatBonusType.Damage, 1));
            target.AddLoot(LootFactory.Create(StatBonusType.Armor, 1));
            target.AddLoot(LootFactory.Create(EquipmentType.Golden));
            target.AddLoot(LootFactory.Create(EquipmentType.BambooSword));
            // The tap starts the move, and one second later the callout host must show a callout;
            // WaitForPlayer then lets the turn finish before any stat is read.
            Assert.Contains("Callout", run.Do(GameRun.Tap(target), "wait 1", "show HUDCanvas/CalloutHost"));
            run.WaitForPlayer();

            Assert.Same(target, player.HostNode);
            Assert.Equal(money + 100, player.Money);
            Assert.Equal(fame + 50, player.Fame);
            Assert.Equal(lifespan + 3, player.Life.Lifespan);
            Assert.Equal(strength + 2, player.Strength);
            Assert.Equal(damage + 1, player.Damage);
            Assert.Equal(armor + 1, player.Armor);
            // Golden lands in the first item slot and BambooSword in the first trait slot, so the
            // two pieces of equipment go to different kinds of slot.
            Assert.Equal(EquipmentType.Golden, player.Item1.Type);
            Assert.Equal(EquipmentType.BambooSword, player.Trait1.Type);
            // An empty LootHosts list shows that every piece was taken and none was left behind on
            // the node.
            Assert.Empty(target.LootHosts);
        }
    }

    [Fact]
    public void AThirdTraitAsksWhichToReplaceAndKeepsTheAnswer()
    {
        using (var run = StartNewGame())
        {
            Player player = GameManager.Instance.Player;
            // Fills both trait slots directly, Knife first and then Cowl, so the mace on the
            // target arrives as a third trait.
            player.ReceiveLoot(LootFactory.Create(EquipmentType.Knife));
            player.ReceiveLoot(LootFactory.Create(EquipmentType.Cowl));
            Node target = QuietNeighbour(player);
            target.AddLoot(LootFactory.Create(EquipmentType.Mace));

            // Five seconds covers the walk and the question; the box is titled with the new trait
            // and offers Cowl as a choice.
            string box = run.Do(GameRun.Tap(target), "wait 5", "show HUDCanvas/MessageBox");
            Assert.Contains("Title \"Mace\"", box);
            Assert.Contains("\"Cowl\"", box);
            // Button 1 replaces Cowl, as the asserts show: Knife stays in the first trait slot and
            // Mace takes the second.
            run.Do("click HUDCanvas/MessageBox/MessageBox/Buttons/Button 1");
            run.WaitForPlayer();

            Assert.Equal(EquipmentType.Knife, player.Trait1.Type);
            Assert.Equal(EquipmentType.Mace, player.Trait2.Type);
        }
    }

    [Fact]
    public void AChestOpensIntoItsLoot()
    {
        using (var run = StartNewGame())
        {
            Player player = GameManager.Instance.Player;
            Node target = QuietNeighbour(player);
            int money = player.Money, fame = player.Fame;
            // Chest2 is a pack that opens into 1000 money and 200 fame, and it leaves nothing on
            // the node afterwards.
            target.AddLoot(LootFactory.Create(LootPackType.Chest2));
            run.Do(GameRun.Tap(target));
            run.WaitForPlayer();

            Assert.Equal(money + 1000, player.Money);
            Assert.Equal(fame + 200, player.Fame);
            Assert.Empty(target.LootHosts);
        }
    }

    [Fact]
    public void APackHandsOutCopiesSoBonusesDoNotGrowAcrossPacks()
    {
        // Works on the factory alone, so no run is needed.
        LootPack first = LootFactory.Create(LootPackType.Chest2);
        // What the gravestone and gold mine bonuses do to a stat bonus given from a pack.
        ((StatBonus)first.Loot[0]).Value += 500;
        // The second pack still holds 1000 in its first entry, so the +500 added to the first pack
        // did not reach the factory; NotSame on entry 1 shows that each pack gets its own objects.
        LootPack second = LootFactory.Create(LootPackType.Chest2);
        Assert.Equal(1000, ((StatBonus)second.Loot[0]).Value);
        Assert.NotSame(first.Loot[1], second.Loot[1]);
    }

    [Fact]
    public void ADroppedItemLiesOnTheNodeAndIsPickedUpAgainFromTheItemsOnGround()
    {
        using (var run = StartNewGame())
        {
            Player player = GameManager.Instance.Player;
            // The hero waits in the home town, where no build bar takes the number keys.
            Node target = player.HostNode;
            // Taking Golden on the home node first puts it into Item1, so there is an item to
            // drop.
            target.AddLoot(LootFactory.Create(EquipmentType.Golden));
            run.Do(GameRun.Tap(target));
            run.WaitForPlayer();
            // Loot that is no item lies first on the node; the view lists items only.
            target.AddLoot(LootFactory.Create(StatBonusType.Money, 100));

            // Alpha1 drops the first item, as the asserts show: Item1 becomes null and the view
            // lists Golden as Item0, while the money bonus is not listed.
            string view = run.Do("key Alpha1", "show " + ItemsOnGround);
            Assert.Null(player.Item1);
            Assert.Contains("Item0 sprite:Golden", view);
            // Clicking the entry picks Golden up again; the money bonus remains as the single loot
            // host left on the node.
            run.Do("click " + ItemsOnGround + "/Item0");
            run.WaitForPlayer();

            Assert.Equal(EquipmentType.Golden, player.Item1.Type);
            Assert.IsType<StatBonus>(Assert.Single(target.LootHosts).Loot);
        }
    }

    [Fact]
    public void ATownDropsItsTributeOnItsNodeOneAtATime()
    {
        using (var run = StartNewGame())
        {
            Player player = GameManager.Instance.Player;
            Node home = player.HostNode;
            Node away = QuietNeighbour(player);
            // Takes any town other than the home node; First throws if the area holds only the
            // home town.
            Town town = player.HostWorldArea.Towns.First(t => t != home);
            LootProducer producer = town.GetComponent<LootProducer>();
            // The hero walks out and back for as many years as the town waits between tributes.
            void WaitForTribute()
            {
                // One tap per year, alternating between away and home: with a delay of 3, the hero
                // goes away, home and away again.
                for (int year = 0; year < producer.SpawnDelay; year++)
                {
                    run.Do(GameRun.Tap(year % 2 == 0 ? away : home));
                    run.WaitForPlayer();
                }
            }

            WaitForTribute();
            LootHost tribute = Assert.Single(town.LootHosts);
            // The tribute is a copy of the producer's loot: a different object that carries the
            // same bonus value.
            Assert.NotSame(producer.Loot, tribute.Loot);
            Assert.Equal(((StatBonus)producer.Loot).Value, ((StatBonus)tribute.Loot).Value);
            // After a second wait the town still holds that same single tribute, so no second
            // tribute is stacked while the first lies unclaimed.
            WaitForTribute();
            Assert.Same(tribute, Assert.Single(town.LootHosts));
        }
    }
}
