/*
 * A ruin variant whose quest is delivering a letter to an oracle node.
 */
using UnityEngine;

public class Guild : Ruin
{
	protected override void Awake()
	{
		base.Awake();

		_deliveryItemType = EquipmentType.Letter;
		_deliveryTargetNodeType = NodeType.Oracle;
	}

	public override void CreateQuest()
	{
		Quest = QuestFactory.CreateDeliverLetter();
	}
}
