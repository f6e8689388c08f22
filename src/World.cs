/// <summary>
/// The game world. It holds the quests that span every area.
/// </summary>
public class World : WorldBase
{
    public ChecklistQuest VisitAllWorldsQuest { get; private set; }

    public KillAllBossesQuest KillAllBossesQuest { get; private set; }

    public Quest ConnectStationsQuest { get; private set; }
}
