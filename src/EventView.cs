using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one event sequence at a time (combat, a town visit, a shop). The object stays active;
/// ActiveChanged(false) always follows the end of a sequence.
/// </summary>
public class EventView : MonoBehaviour
{
    public event Action<bool> ActiveChanged;

    public bool Active { get { return _currentSequence != null; } }

    private Dictionary<EventType, EventSequence> _sequences;
    private EventSequence _currentSequence;
    private GameObject _letterbox;

    void Awake()
    {
        // Sequences stay hidden until started, so inactive children are registered too.
        _sequences = new Dictionary<EventType, EventSequence>();
        foreach (EventSequence sequence in GetComponentsInChildren<EventSequence>(true))
        {
            _sequences[sequence.Type] = sequence;
        }

        _letterbox = transform.Find("Letterbox").gameObject;
    }

    public void StartEvent(EventType type, IActionable source)
    {
        _currentSequence = _sequences[type];
        _letterbox.SetActive(true);
        _currentSequence.gameObject.SetActive(true);

        if (ActiveChanged != null)
        {
            ActiveChanged(true);
        }

        _currentSequence.StartSequence(source);
        _currentSequence.PlaySequence();
    }

    public EventSequence GetEvent(EventType type)
    {
        EventSequence sequence;
        _sequences.TryGetValue(type, out sequence);
        return sequence;
    }

    // Null while no sequence is shown.
    public EventSequence GetCurrentSequence()
    {
        return _currentSequence;
    }

    /// <summary>
    /// Also the way every sequence ends. The view is idle again before ActiveChanged(false) is
    /// raised, so a listener may start the next event at once.
    /// </summary>
    public void ForceClose()
    {
        if (_currentSequence != null)
        {
            EventSequence sequence = _currentSequence;
            _currentSequence = null;
            sequence.Close();
            _letterbox.SetActive(false);

            if (ActiveChanged != null)
            {
                ActiveChanged(false);
            }
        }
    }
}
