/*
 * Sets up an island area that is mostly water. After base generation it places 28 water nodes, two
 * oases with a separate find-oasis quest each, chests, a trader, a dock and ruins. It then puts
 * the boss on a random water node and adds one thunderstorm.
 */
using UnityEngine;

/*
 * IslandWorldArea
 * 
 * A world area comprising mainly ocean nodes
 */
public class IslandWorldArea : WorldArea
{
    public override void Generate()
    {
        base.Generate();
        
        Quests.Add(QuestFactory.CreateDiscoverWorld(this));
        
        // Generate the island
        var waters = PlaceNodesRandomly(NodeType.Water, 28);
        
        // Generate two oasises with separate quests
        var oasis = PlaceNodesRandomly(NodeType.Oasis, 2);
        
        // Each oasis gets its own quest instance, so finding one oasis does not mark the other's
        // quest.
        oasis[0].Quest = QuestFactory.CreateFindOasis(this);
        Quests.Add(oasis[0].Quest);
        
        oasis[1].Quest = QuestFactory.CreateFindOasis(this);
        Quests.Add(oasis[1].Quest);
        
        PlaceNodesRandomly(NodeType.LockedChest, 2);
        
        PlaceNodesRandomly(NodeType.TraderShop, 1);        
        PlaceNodesRandomly(NodeType.Dock, 1);        
        PlaceRuinsRandomly(2);
        
        SpawnBoss();
        // The upper bound is exclusive, so any of the returned water nodes can be chosen.
        Node bossNode = waters[UnityEngine.Random.Range(0, waters.Count)];
        bossNode.AddCharacter(Boss, true);
        Quests.Add( QuestFactory.CreateKillBoss(Boss, Difficulty, 750) );
        
        // Thunderstorms are spawned after the boss, as the last step of generation.
        SpawnThunderstormsRandomly(1);
    } 
}
