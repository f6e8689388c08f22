/*
 * Adds no behavior beyond the base quest, only its own asset menu entry.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Hero Generations/Quests/Deliver")]
public class DeliveryQuest : Quest
{
}
