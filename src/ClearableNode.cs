using System.IO;
using UnityEngine;

/// <summary>
/// A node that the player clears once. Its cleared state lives in the NodeClearedHandler on the
/// same object, which quests and the doom tower listen to.
/// </summary>
public class ClearableNode : Node
{
    // A value above zero blocks movement onto the node for weaker characters.
    public int RequiredStrength;

    protected NodeClearedHandler _clearedHandler;
    protected Player _player;

    public bool Cleared
    {
        get { return _clearedHandler.Cleared; }
        set { _clearedHandler.Cleared = value; }
    }

    // The reward for clearing the node, serialized so that placed copies of a prefab keep it.
    [SerializeField]
    Loot _loot;
    public Loot Loot { get { return _loot; } set { _loot = value; } }

    protected override void Awake()
    {
        base.Awake();

        _clearedHandler = GetComponent<NodeClearedHandler>();
        _player = GameManager.Instance.Player;
    }

    public override void Initialize()
    {
        _clearedHandler.Initialize();

        base.Initialize();
    }

    public override bool CharacterCanMoveTo(Character character)
    {
        return base.CharacterCanMoveTo(character) && (Cleared || character.Strength >= RequiredStrength);
    }

    public override bool HasAction()
    {
        return !Cleared && Characters.Contains(_player);
    }

    // The reward is left on the node, where the player picks it up.
    public override void DoAction()
    {
        Cleared = true;

        if (Loot != null)
        {
            _player.PlayVictory();
            AddLoot(LootFactory.Copy(Loot));
        }

        ReportActionComplete();
    }

    public override void SaveObjects(BinaryWriter writer)
    {
        base.SaveObjects(writer);

        LootFactory.Save(Loot, writer);
    }

    public override void LoadObjects(BinaryReader reader)
    {
        base.LoadObjects(reader);

        Loot = LootFactory.Load(reader);
    }
}
