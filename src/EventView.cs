using System;
using UnityEngine;

/// <summary>
/// Shows one event sequence at a time (combat, a town visit, a shop). The object stays active;
/// ActiveChanged(false) always follows the end of a sequence.
/// </summary>
public class EventView : MonoBehaviour
{
    public event Action<bool> ActiveChanged;

    public bool Active { get; private set; }

    public void StartEvent(EventType type, IActionable source)
    {
        throw new NotImplementedException();
    }

    public EventSequence GetEvent(EventType type)
    {
        throw new NotImplementedException();
    }

    // Null while no sequence is shown.
    public EventSequence GetCurrentSequence()
    {
        throw new NotImplementedException();
    }

    public void ForceClose()
    {
        throw new NotImplementedException();
    }
}
