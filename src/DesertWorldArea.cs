/*
 * Sets up a desert area on top of the base generation. It adds ruins, shops, mines, rocks and
 * eight sand nodes that all share one clear-sand quest, plus chest, tomb, oasis and hidden-cave
 * features with their quests. It then places the boss on one of the sand nodes.
 */
using UnityEngine;

/*
 * DesertWorldArea
 * 
 * A world area comprising mainly desert nodes
 */
public class DesertWorldArea : WorldArea
{
    public override void Generate()
    {
        base.Generate();    

        Quests.Add(QuestFactory.CreateDiscoverWorld(this));
        PlaceRuinsRandomly(1);
        PlaceNodesRandomly(NodeType.TraderShop, 1);
        PlaceNodesRandomly(NodeType.Shop, 1);
    
        PlaceNodesRandomly(NodeType.GoldMine, 3);
        PlaceNodesRandomly(NodeType.Rock, 8);
        var sands = PlaceNodesRandomly(NodeType.Sand, 8);
        // The same quest instance is assigned to every returned sand node and is added to Quests
        // only once.
        var quest = QuestFactory.CreateClearSand(this);
        for (int i = 0; i < sands.Count; i++)
        {
            sands[i].Quest = quest;
        }
        Quests.Add(quest);

        PlaceNodesRandomly(NodeType.LockedChest, 1);
        PlaceNodesRandomly(NodeType.LockedTomb, 1);
        
        var oasises = PlaceNodesRandomly(NodeType.Oasis, 1);        
        // This reads index 0, so it needs PlaceNodesRandomly to return at least one oasis.
        oasises[0].Quest = QuestFactory.CreateFindOasis(this);
        Quests.Add(oasises[0].Quest);
        
        PlaceNodesRandomly(NodeType.HiddenCave, 1);        
        Quests.Add(QuestFactory.CreateHiddenCave(this));

        PlaceNodesRandomly(NodeType.Water, 4);

        SpawnBoss();
        // Random.Range with int bounds excludes the upper bound, so with 8 sands any index from 0
        // to 7 can be drawn.
        Node bossNode = sands[UnityEngine.Random.Range(0, sands.Count)];
        bossNode.AddCharacter(Boss, true);
        Quests.Add(QuestFactory.CreateKillBoss(Boss, Difficulty, 500));
    }     
}
