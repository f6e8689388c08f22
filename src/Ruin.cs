/// <summary>
/// A ruin holds a delivery quest: the item found here is to be taken to a node of the target type.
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
    }

    public virtual void CreateQuest()
    {
        Quest = QuestFactory.CreateGetAncientTreasure();
    }
}
