/*
 * Sets up a meadow area after base generation: it adds forests, ruins, sand, mines, shops, water
 * and flower patches. It gives the single sword-in-stone node its quest and adds a build-a-wonder
 * quest. No boss is spawned here.
 */
using UnityEngine;

/*
 * MeadowWorldArea
 * 
 * A world area comprising mainly meadow nodes
 */
public class MeadowWorldArea : WorldArea
{
    public override void Generate()
    {
        base.Generate();
        
        Quests.Add(QuestFactory.CreateDiscoverWorld(this));
        
        PlaceForestsRandomly(6);
        PlaceRuinsRandomly(2);
        PlaceNodesRandomly(NodeType.Sand, 2);
        PlaceNodesRandomly(NodeType.GoldMine, 2);
        PlaceNodesRandomly(NodeType.Shop, 2);
        PlaceNodesRandomly(NodeType.Water, 6);
        PlaceNodesRandomly(NodeType.FlowerPatch, 4);
        
        // Only index 0 is used below, so exactly one sword-in-stone node is expected back.
        var swordInStones = PlaceNodesRandomly(NodeType.SwordInStone, 1);
        var quest = QuestFactory.CreateSwordInStone(this);
        swordInStones[0].Quest = quest;
        Quests.Add(quest);
        
        // The spirit statue gets no quest here; the wonder quest is created separately for the
        // area.
        PlaceNodesRandomly(NodeType.SpiritStatue, 1);
        var wonderQuest = QuestFactory.CreateBuildAWonder(this);
        Quests.Add(wonderQuest);
        
        PlaceNodesRandomly(NodeType.LockedChest, 1);
    }
}
