/*
 * Extends WorldBase with three quests that span all areas, and links border paths between areas.
 * Generate makes the quests before the areas generate and links the paths afterwards.
 * SaveConnections and LoadConnections store the quests as indices into the QuestManager's list,
 * and loading links the paths again.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The game world. It holds the quests that span every area.
/// </summary>
public class World : WorldBase
{
    public ChecklistQuest VisitAllWorldsQuest { get; private set; }

    public KillAllBossesQuest KillAllBossesQuest { get; private set; }

    public Quest ConnectStationsQuest { get; private set; }

    /// <summary>
    /// The world quests exist before the areas generate, since stations take theirs when they are
    /// placed.
    /// </summary>
    public override void Generate()
    {
        QuestManager questManager = GameManager.Instance.QuestManager;

        VisitAllWorldsQuest = QuestFactory.CreateVisitAllWorlds();
        // One checklist item per area.
        VisitAllWorldsQuest.TotalListItems = WorldAreas.Length;
        questManager.AddQuest(VisitAllWorldsQuest);

        KillAllBossesQuest = QuestFactory.CreateKillAllBosses();
        KillAllBossesQuest.TotalListItems = WorldAreas.Length;
        questManager.AddQuest(KillAllBossesQuest);

        ConnectStationsQuest = QuestFactory.CreateConnectStations();
        questManager.AddQuest(ConnectStationsQuest);

        // The areas generate only after the quests exist.
        base.Generate();

        LinkBorderPaths();
    }

    public override void SaveConnections(BinaryWriter writer)
    {
        base.SaveConnections(writer);

        QuestManager questManager = GameManager.Instance.QuestManager;
        // Written after the base connections, in the order LoadConnections reads them.
        writer.Write(questManager.GetQuestIndex(VisitAllWorldsQuest));
        writer.Write(questManager.GetQuestIndex(KillAllBossesQuest));
        writer.Write(questManager.GetQuestIndex(ConnectStationsQuest));
    }

    public override void LoadConnections(BinaryReader reader)
    {
        base.LoadConnections(reader);

        QuestManager questManager = GameManager.Instance.QuestManager;
        // The as casts give null if a stored index points to a quest of another type.
        VisitAllWorldsQuest = questManager.GetQuestAt(reader.ReadByte()) as ChecklistQuest;
        KillAllBossesQuest = questManager.GetQuestAt(reader.ReadByte()) as KillAllBossesQuest;
        ConnectStationsQuest = questManager.GetQuestAt(reader.ReadByte());

        // Destinations are not saved, so they are rebuilt from positions after loading.
        LinkBorderPaths();
    }

    // Each border path leads to the nearest border path of another area.
    void LinkBorderPaths()
    {
        List<BorderPath> paths = new List<BorderPath>();
        for (int i = 0; i < WorldAreas.Length; i++)
        {
            paths.AddRange(WorldAreas[i].FindNodes<BorderPath>());
        }

        // Every path is compared with every other by squared distance, which keeps the same order
        // as plain distance. Links need not be mutual: A's nearest may be B while B's nearest is
        // C. A path with no path in another area keeps whatever Destination it had.
        for (int i = 0; i < paths.Count; i++)
        {
            float nearest = float.MaxValue;
            for (int j = 0; j < paths.Count; j++)
            {
                float distance = (paths[j].transform.position - paths[i].transform.position).sqrMagnitude;
                if (paths[j].HostWorldArea != paths[i].HostWorldArea && distance < nearest)
                {
                    nearest = distance;
                    paths[i].Destination = paths[j];
                }
            }
        }
    }
}
