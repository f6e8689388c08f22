/*
 * Sets up a volcano area: it turns on the doom-tower flag, runs base generation, then adds rocks,
 * chests, an oracle, sand, mines, volcanoes, water and a shop, and finally three thunderstorms.
 */
using UnityEngine;

/*
 * VolcanoWorldArea
 * 
 * A world area comprising mainly volcano nodes
 */
public class VolcanoWorldArea : WorldArea
{
    
    public override void Generate()
    {
        // Set before base.Generate(), so the flag is already true while the base generation runs.
        _hasDoomTower = true;
        
        base.Generate();
        
        Quests.Add(QuestFactory.CreateDiscoverWorld(this));
        PlaceNodesRandomly(NodeType.Rock, 6);        
        PlaceNodesRandomly(NodeType.LockedChest, 3);        
        PlaceNodesRandomly(NodeType.Oracle, 1);
        PlaceNodesRandomly(NodeType.Sand, 1);
        PlaceNodesRandomly(NodeType.GoldMine, 2);
        PlaceNodesRandomly(NodeType.Volcano, 2);
        PlaceNodesRandomly(NodeType.Water, 9);
        PlaceNodesRandomly(NodeType.Shop, 1);
        
        // No boss or boss quest is created here, and thunderstorms are the last step.
        SpawnThunderstormsRandomly(3);
    }
}
