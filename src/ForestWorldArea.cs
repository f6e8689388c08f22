/*
 * Sets up a forest area after base generation: it adds forests, ruins, water, shops and mines, a
 * monument quest and a boss-kill quest.
 */
using UnityEngine;

/*
 * ForestWorldArea
 * 
 * A world area comprising mainly forest nodes
 */
public class ForestWorldArea : WorldArea
{
    public override void Generate()
    {
        base.Generate();
        
        PlaceForestsRandomly(8);
        PlaceRuinsRandomly(3);
        PlaceNodesRandomly(NodeType.Sand, 1);
        PlaceNodesRandomly(NodeType.GoldMine, 2);
        PlaceNodesRandomly(NodeType.Water, 6);
        PlaceNodesRandomly(NodeType.Shop, 2);
        var monumentQuest = QuestFactory.CreateBuildAMonument(this);
        Quests.Add(monumentQuest);
        
        // The boss is spawned but this method gives it no node and no position.
        SpawnBoss();
        Quests.Add(QuestFactory.CreateKillBoss(Boss, Difficulty, 0));
    }
}
