using UnityEngine;

/// <summary>
/// A node that the player clears once. Its cleared state lives in the NodeClearedHandler on the
/// same object, which quests and the doom tower listen to.
/// </summary>
public class ClearableNode : Node
{
    // A value above zero blocks movement onto the node.
    public int RequiredStrength;

    protected NodeClearedHandler _clearedHandler;
    protected Player _player;

    public bool Cleared
    {
        get { return _clearedHandler.Cleared; }
        set { _clearedHandler.Cleared = value; }
    }

    // The reward for clearing the node.
    public Loot Loot { get; set; }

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

    public override bool HasAction()
    {
        return !Cleared && Characters.Contains(_player);
    }

    public override void DoAction()
    {
        throw new System.NotImplementedException();
    }

    public override void OnNewGenerationStarted()
    {
        throw new System.NotImplementedException();
    }
}
