using System;

// Anything the GameManager can queue as a turn action. DoAction must end with exactly one
// ActionComplete(this).
public interface IActionable
{
    event Action<IActionable> ActionComplete;

    bool HasAction();

    void DoAction();
}
