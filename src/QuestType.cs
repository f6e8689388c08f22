// Saved as one byte; NULL (0) marks a missing quest.
public enum QuestType
{
    NULL = 0,
    AncientTreasure,
    BuildCathedral,
    BuildMonument,
    BuildWonder,
    ClearForests,
    ClearLairs,
    ClearSand,
    ConnectStations,
    DeliverLetter,
    DiscoverWorld,
    DoomClock,
    FindOasis,
    HiddenCave,
    KillAllBosses,
    KillBoss,
    SwordInStone,
    VisitAllWorlds
}
