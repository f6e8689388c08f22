/*
 * Uses the checklist behavior unchanged, under its own asset menu entry.
 */
using UnityEngine;
using I2.Loc;

[CreateAssetMenu(menuName = "Hero Generations/Quests/KillAllBossesQuest")]
public class KillAllBossesQuest : ChecklistQuest
{}
