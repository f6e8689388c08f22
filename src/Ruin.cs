/// <summary>
/// A ruin holds a delivery quest: the item found here is to be taken to a node of the target type.
/// Towns take the idols themselves; other targets are handed the item here when the player
/// arrives.
/// </summary>
public class Ruin : Node
{
    protected EquipmentType _deliveryItemType;
    protected NodeType _deliveryTargetNodeType;

    protected override void Awake()
    {
        base.Awake();

        // An idol for a town; subclasses set their own after this.
        _deliveryItemType = EquipmentType.Idol;
        _deliveryTargetNodeType = NodeType.Town;

        GameManager.Instance.Player.MoveComplete += OnPlayerMoveComplete;
    }

    public override void Initialize()
    {
        CreateQuest();

        Equipment item = LootFactory.Create(_deliveryItemType);
        item.Quest = Quest;
        AddLoot(item);

        base.Initialize();
    }

    public virtual void CreateQuest()
    {
        Quest = QuestFactory.CreateGetAncientTreasure();
    }

    void OnPlayerMoveComplete(Character player)
    {
        if (_deliveryTargetNodeType != NodeType.Town && Quest != null && player.HostNode.type == _deliveryTargetNodeType)
        {
            for (int i = 0; i < player.Equipment.Length; i++)
            {
                if (player.Equipment[i] != null && player.Equipment[i].Quest == Quest)
                {
                    player.RemoveEquipment(i);
                    Quest.Complete = true;
                }
            }
        }
    }

    protected override void OnDestroy()
    {
        GameManager.Instance.Player.MoveComplete -= OnPlayerMoveComplete;

        base.OnDestroy();
    }
}
