using System.Collections;
using UnityEngine;

/// <summary>
/// One kind of event shown by the EventView. The player is brought into the event's letterbox for
/// the sequence and put back afterwards.
/// </summary>
public abstract class EventSequence : MonoBehaviour
{
    // The kind of event this sequence is registered for in the EventView.
    public EventType Type;

    protected Player _player;
    protected IActionable _source;
    protected Vector2 _playerStart;
    protected bool _interactable;
    protected Transform _letterbox;

    private Vector3 _playerScale;
    private bool _playerFacingLeft;
    private Coroutine _runCoroutine;

    protected virtual void Awake()
    {
        _player = GameManager.Instance.Player;
        _letterbox = transform.parent.Find("Letterbox");
    }

    protected virtual void Initialize()
    {
        _playerStart = _letterbox.Find("PlayerStart").position;
    }

    public virtual void StartSequence(IActionable source)
    {
        _source = source;
        Initialize();

        _playerScale = _player.transform.localScale;
        _playerFacingLeft = _player.FacingLeft;
        _player.transform.localScale = new Vector3(_player.EventScale.x, _player.EventScale.y, 1f);
        _player.transform.position = _playerStart;
        _player.FacingLeft = false;
        _interactable = true;
    }

    public abstract void PlaySequence();

    protected virtual void CleanUp()
    {
        _interactable = false;
        _player.Moving = false;
        _player.FacingLeft = _playerFacingLeft;
        _player.transform.localScale = _playerScale;
        _player.transform.position = _player.HostNode.transform.position;
    }

    public virtual void DoSelectedAction()
    {
    }

    protected void EndSequence()
    {
        GameManager.Instance.EventView.ForceClose();
    }

    // Called by the EventView when it closes this sequence.
    internal void Close()
    {
        CleanUp();
        gameObject.SetActive(false);
    }

    protected Coroutine RunPlayer(Vector2 from, Vector2 to, float speed)
    {
        _player.transform.position = from;
        return RunPlayer(to, speed);
    }

    /// <summary>
    /// Walks the player to the point at speed world units per second. A new walk replaces the one
    /// in progress.
    /// </summary>
    protected Coroutine RunPlayer(Vector2 to, float speed)
    {
        if (_runCoroutine != null)
        {
            StopCoroutine(_runCoroutine);
        }

        _runCoroutine = StartCoroutine(DoRunPlayer(to, speed));
        return _runCoroutine;
    }

    private IEnumerator DoRunPlayer(Vector2 to, float speed)
    {
        Transform playerTransform = _player.transform;
        Vector3 target = new Vector3(to.x, to.y, playerTransform.position.z);

        _player.FacingLeft = target.x < playerTransform.position.x;
        _player.Moving = true;

        while (playerTransform.position != target)
        {
            yield return null;
            playerTransform.position = Vector3.MoveTowards(playerTransform.position, target, speed * Time.deltaTime);
        }

        _player.Moving = false;
    }
}
