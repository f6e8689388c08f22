/*
 * Sets up a swamp area after base generation: it places ruins, cauldrons, tombs, graves, water,
 * forests, a chest, shops and a mine. It marks one random town as haunted, adds the guild's quest
 * and a cathedral quest, and spawns the boss with a kill quest.
 */
using UnityEngine;

/*
 * SwampWorldArea
 * 
 * A world area comprising mainly swamp nodes
 */
public class SwampWorldArea : WorldArea
{
    public override void Generate()
    {
        base.Generate();
        
        Quests.Add(QuestFactory.CreateDiscoverWorld(this));
        PlaceRuinsRandomly(2);
        PlaceNodesRandomly(NodeType.WitchCauldron, 2);
        PlaceNodesRandomly(NodeType.LockedTomb, 2);
        PlaceNodesRandomly(NodeType.GiantGrave, 2);
        PlaceNodesRandomly(NodeType.Water, 8);
        PlaceForestsRandomly(6);
        PlaceNodesRandomly(NodeType.LockedChest, 1);
        PlaceNodesRandomly(NodeType.Shop, 2);
        PlaceNodesRandomly(NodeType.GoldMine, 1);
        
        // The int Random.Range excludes Count, so any existing town can be picked. Towns must not
        // be empty at this point.
        var hauntedTownIndex = Random.Range(0, Towns.Count);
        Towns[hauntedTownIndex].Haunted = true;
        
        var guildNodes = PlaceNodesRandomly(NodeType.Guild, 1);
        // This method assigns no quest to the guild node; the quest already held by the first
        // placed guild node is added.
        Quests.Add(guildNodes[0].Quest);
        
        Quests.Add(QuestFactory.CreateBuildACathedral(this));
        
        SpawnBoss();
        Quests.Add(QuestFactory.CreateKillBoss(Boss, Difficulty, 500));
    }
    
}
