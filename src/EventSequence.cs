using UnityEngine;

/// <summary>
/// One kind of event shown by the EventView. The player is brought into the event's letterbox for
/// the sequence and put back afterwards.
/// </summary>
public abstract class EventSequence : MonoBehaviour
{
    protected Player _player;
    protected IActionable _source;
    protected Vector2 _playerStart;
    protected bool _interactable;
    protected Transform _letterbox;

    protected virtual void Awake()
    {
        _player = GameManager.Instance.Player;
    }

    protected virtual void Initialize()
    {
        throw new System.NotImplementedException();
    }

    public virtual void StartSequence(IActionable source)
    {
        _source = source;
    }

    public abstract void PlaySequence();

    protected virtual void CleanUp()
    {
        throw new System.NotImplementedException();
    }

    public virtual void DoSelectedAction()
    {
    }

    protected void EndSequence()
    {
        throw new System.NotImplementedException();
    }

    protected Coroutine RunPlayer(Vector2 from, Vector2 to, float speed)
    {
        throw new System.NotImplementedException();
    }

    protected Coroutine RunPlayer(Vector2 to, float speed)
    {
        throw new System.NotImplementedException();
    }
}
